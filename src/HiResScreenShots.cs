/*
 * Captures a set of PNG screenshots at several fixed resolutions when F12 is pressed while the
 * static active flag is on. Awake builds the save folder path under the persistent data path and
 * the resolution list. Update starts the TakeScreenshots coroutine. That coroutine pauses time,
 * can disable every Canvas, and then, for each resolution, switches to a window of that size,
 * waits two frames and saves a file into a subfolder named after the resolution. Afterwards it
 * restores the original size, fullscreen mode and refresh rate, re-enables the hidden canvases and
 * sets the time scale to 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Utils;

/// <remarks>
/// Take high resolution screenshots at runtime: (Use F12 key by default)
/// http://docs.unity3d.com/ScriptReference/Application.CaptureScreenshot.html
/// </remarks>
public class HiResScreenShots : MonoBehaviour
{
    /// <summary>
    /// Static and off by default, so F12 does nothing until some other code turns capture on.
    /// </summary>
    public static bool active = false;

    public static bool hideUI = true;

    [System.Serializable]
    private struct Res
    {
        public int width;
        public int height;
        public string name;
        public Res(string name, int width, int height)
        {
            this.name = name;
            this.width = width;
            this.height = height;
        }
    }

    private Canvas[] canvases;
    private List<Res> resolutions;

    private string screenshotPath;

    void Awake()
    {
        // Ends with a separator so a resolution name can be appended directly to form each
        // subfolder.
        screenshotPath = Application.persistentDataPath + Path.DirectorySeparatorChar + "Screenshots" + Path.DirectorySeparatorChar;

        resolutions = new List<Res>();

        resolutions.Add(new Res("1080p", 1920, 1080));
        resolutions.Add(new Res("5.5 inch iPhone 6 plus", 2208, 1242));
        resolutions.Add(new Res("12.9 inch iPad", 2732, 2048));
        resolutions.Add(new Res("nexus 6", 2560, 1440));
        resolutions.Add(new Res("nexus 7", 1920, 1200));
        resolutions.Add(new Res("nexus 10", 2560, 1600));
    }

    void Update()
    {
        if (active && Input.GetKeyDown(KeyCode.F12))
        {
            StartCoroutine(TakeScreenshots());
        }
    }

    IEnumerator TakeScreenshots()
    {
        Resolution currentResolution = Screen.currentResolution;
        bool currentFullscreen = Screen.fullScreen;
        Time.timeScale = 0;

        if (hideUI)
        {
            // hide the UI before taking the screenshot
            canvases = FindObjectsOfType<Canvas>();
            foreach (Canvas c in canvases)
            {
                c.enabled = false;
            }
        }

        foreach (Res res in resolutions)
        {
            Screen.SetResolution(res.width, res.height, false);

            // Two frames pass after the resolution change before anything is captured.
            yield return null;
            yield return null;

            string resPath = screenshotPath + res.name + Path.DirectorySeparatorChar;

            if (!Directory.Exists(resPath))
            {
                Directory.CreateDirectory(resPath);
            }

            // Each resolution has its own folder, so files taken in the same second do not share a
            // path.
            string filename = resPath + "screenshot" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png";
            Application.CaptureScreenshot(filename);
            GlobalUtils.DebugLog(string.Format("Took screenshot to: {0}", filename));
            yield return null;
        }

        // Restore resolution
        Screen.SetResolution(currentResolution.width, currentResolution.height, currentFullscreen, currentResolution.refreshRate);

        if (hideUI)
        {
            // unhide
            foreach (Canvas c in canvases)
            {
                c.enabled = true;
            }
        }
        Time.timeScale = 1;
    }
}
