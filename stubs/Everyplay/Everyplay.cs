// Stands in for the Everyplay SDK (gameplay recording and sharing), which is not here: it reports not supported
// and records nothing, unless a test switches it on with SetSupportedForTest.
using System.Collections.Generic;

public static class Everyplay
{
	static bool supported;
	static bool recording;
	public static readonly Dictionary<string, object> Metadata = new Dictionary<string, object>();
	public static readonly List<string> Shown = new List<string>();

	public static void SetSupportedForTest(bool isSupported)
	{
		supported = isSupported;
		recording = false;
		Metadata.Clear();
		Shown.Clear();
	}

	public static bool IsSupported() { return supported; }
	public static bool IsRecordingSupported() { return supported; }
	public static bool IsReadyForRecording() { return supported && !recording; }
	public static bool IsRecording() { return recording; }

	public static void StartRecording()
	{
		if (supported) recording = true;
	}

	public static void StopRecording()
	{
		recording = false;
	}

	public static void SetMetadata(string key, object value)
	{
		if (supported) Metadata[key] = value;
	}

	public static void ShowSharingModal()
	{
		if (supported) Shown.Add("sharing");
	}

	public static void ShowWithPath(string path)
	{
		if (supported) Shown.Add(path);
	}
}
