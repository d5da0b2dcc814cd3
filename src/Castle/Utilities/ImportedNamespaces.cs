// LayoutModelBase imports the namespaces RML and Weland.Collections but uses nothing from them;
// these empty declarations only make the namespaces exist.
namespace RML {
	internal static class NamespaceAnchor { }
}

namespace Weland.Collections {
	internal static class NamespaceAnchor { }
}
