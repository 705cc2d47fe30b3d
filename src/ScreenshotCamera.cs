/*
 * Renders this camera once into a temporary render texture and copies the pixels into a new
 * texture.
 */
using UnityEngine;

public class ScreenshotCamera : MonoBehaviour 
{
    public Texture2D TakeScreenshot(int widnt, int height)
    {
        gameObject.SetActive(true);

        Camera camera = GetComponent<Camera>();

        RenderTexture target = new RenderTexture(widnt, height, 24);
        camera.targetTexture = target;
        camera.Render();
        // ReadPixels reads from the active render texture, so the target must be made active
        // before reading.
        RenderTexture.active = target;

        Texture2D screenshot = new Texture2D(widnt, height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0,0, widnt, height), 0, 0);

        camera.targetTexture = null;
        // Clearing both references before destroying the target leaves the camera and the render
        // state without a dangling texture.
        RenderTexture.active = null;

        DestroyImmediate(target);
        gameObject.SetActive(false);

        return screenshot;
    }
}
