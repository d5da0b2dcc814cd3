// Stands in for the Valve.Newtonsoft.Json namespace (a renamed Json.NET bundled with SteamVR). The game only
// imports it and uses nothing from it, so the namespace holds one internal type to exist at all.
namespace Valve.Newtonsoft.Json
{
	internal static class NamespaceMarker { }
}
