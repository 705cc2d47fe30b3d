/*
 * At startup, applies the serialized vSync count and frame-rate cap, then switches to full screen
 * at a smaller resolution with the same aspect ratio when the current screen resolution is in a
 * fixed table.
 */
using System.Collections.Generic;
using UnityEngine;

public class GraphicsInitializator : MonoBehaviour
{
    [SerializeField]
    private int vSyncCount;

    [SerializeField]
    private int targetFrameRate;


    private Dictionary<string, int[]> resolutions;

    public GraphicsInitializator()
    {
        targetFrameRate = 30;

        resolutions = new Dictionary<string, int[]>
        {
            { "2560x1440", new int[]{ 1280, 720 } },
            { "1920x1200", new int[]{ 1024, 640 } },
            { "1920x1080", new int[]{ 1024, 576 } },
            { "1600x1200", new int[]{ 1024, 768 } },
            { "2048x1536", new int[]{ 1024, 768 } },
        };
    }

    private void Awake()
    {
        QualitySettings.vSyncCount = vSyncCount;
        Application.targetFrameRate = targetFrameRate;

        // The key is built as text, so "1920x1080" maps to 1024x576; any unlisted resolution
        // leaves the screen as it is.
        var resolution = Screen.currentResolution.width + "x" + Screen.currentResolution.height;

        int[] newResolution = null;
        resolutions.TryGetValue(resolution, out newResolution);
        if (newResolution != null)
            Screen.SetResolution(newResolution[0], newResolution[1], true, 60);
    }
}
