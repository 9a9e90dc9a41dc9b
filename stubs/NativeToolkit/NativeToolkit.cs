// Stand-in for the NativeToolkit plugin: SaveScreenshot hands a blank screen-sized texture to OnScreenshotTaken; nothing is written to a gallery.
using System;
using UnityEngine;

public static class NativeToolkit
{
    public static event Action<Texture2D> OnScreenshotTaken;

    /// <summary>
    /// Nothing is saved, so no handler is kept.
    /// </summary>
    public static event Action<string> OnScreenshotSaved
    {
        add { }
        remove { }
    }

    public static void SaveScreenshot(string fileName, string albumName = "MyScreenshots", string fileType = "jpg", Rect screenArea = default(Rect))
    {
        OnScreenshotTaken?.Invoke(new Texture2D(Screen.width, Screen.height));
    }
}
