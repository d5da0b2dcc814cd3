// Stand-in for UnityEngine.Application, Screen, QualitySettings, SystemInfo and Cursor (engine absent), with the
// enums they use.
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, tvOS = 31 }
	public enum ThreadPriority { BelowNormal = 1, Normal = 2 }

	public static class Application {
		// The folder in GAME_DATA_DIR, else ~/.config/unity3d/DefaultCompany/Game; created if missing.
		public static string persistentDataPath {
			get {
				var d = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(d))
					d = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "DefaultCompany", "Game");
				Directory.CreateDirectory(d);
				return d;
			}
		}
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
		// False, as in a player; the start sets it (the stand-in's own setter) when it plays scenes as the editor does.
		public static bool isEditor { get; set; }
		public static bool isPlaying => true;
		public static bool isLoadingLevel => false;
		public static RuntimePlatform platform =>
			RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
			RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
		public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;
		public static void LoadLevel(int index) => SceneManager.LoadScene(index);
		// Sends OnApplicationQuit to all, destroys the objects and ends the loop (at the end of the current frame).
		public static void Quit() => Player.Quit();
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
		public static void CaptureScreenshot(string filename) => ScreenCapture.CaptureScreenshot(filename);
	}

	public struct Resolution {
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	// A 1920 x 1080 desktop; SetResolution takes effect at the next frame, as in Unity.
	public static class Screen {
		static int w, h, nw, nh;
		static bool full, nfull;
		static Screen() => Reset();
		internal static void Reset() { w = nw = 1920; h = nh = 1080; full = nfull = true; }
		internal static void Apply() { w = nw; h = nh; full = nfull; }

		public static int width => w;
		public static int height => h;
		public static float dpi => 96f;
		public static bool fullScreen => full;
		public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		public static Resolution[] resolutions => new[] {
			new Resolution { width = 800, height = 600, refreshRate = 60 }, new Resolution { width = 1024, height = 768, refreshRate = 60 },
			new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1366, height = 768, refreshRate = 60 },
			new Resolution { width = 1600, height = 900, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
		public static void SetResolution(int width, int height, bool fullscreen) { nw = width; nh = height; nfull = fullscreen; }
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
	}

	// The one display: its rendering size is the screen's.
	public class Display {
		public static Display main { get; } = new Display();
		public int renderingWidth => Screen.width;
		public int renderingHeight => Screen.height;
	}

	// Unity's default quality levels; the last is the default for desktop.
	public static class QualitySettings {
		static readonly string[] levels = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int level = levels.Length - 1;
		public static string[] names => (string[])levels.Clone();
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, levels.Length - 1); }
		public static int vSyncCount { get; set; } = 1;
		public static int maximumLODLevel { get; set; }
		internal static void Reset() { level = levels.Length - 1; vSyncCount = 1; maximumLODLevel = 0; }
	}

	public static class SystemInfo {
		public static string operatingSystem => RuntimeInformation.OSDescription;
		public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
	}

	public static class Cursor {
		public static bool visible { get; set; } = true;
	}
}
