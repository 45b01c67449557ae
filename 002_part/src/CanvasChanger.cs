/*
 * Sets the canvas reference resolution and camera zoom once at start, based on the screen's
 * height-to-width ratio. Screens with a ratio below 2 use the first entry of resolutions and
 * orthoBasic. Taller screens use the second entry, and the camera's orthographic size grows by the
 * ratio of the two entries' heights. The resolutions array needs at least two entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasChanger : MonoBehaviour
{
    public CanvasScaler canvasScaler;
    public static float scalerValue;

    public Vector2[] resolutions;
    public float orthoBasic;

    void Start()
    {
        SetResolution();
        Debug.Log("SafeArea: " + Screen.safeArea.ToString());
    }

    void SetResolution()
    {
        var ratio = (float)Screen.height / Screen.width;
        Debug.Log("Scale " + ratio.ToString());
        // A 1920x1080 portrait screen gives 1.78 and takes the first branch. A 2340x1080 screen
        // gives about 2.17 and takes the second.
        if (ratio < 2)
        {
            Debug.Log("Set Resolution " + resolutions[0].ToString());
            canvasScaler.referenceResolution = resolutions[0];
            Camera.main.orthographicSize = orthoBasic;
        }
        else
        {
            Debug.Log("Set Resolution " + resolutions[1].ToString());
            canvasScaler.referenceResolution = resolutions[1];
            // With resolutions heights 1920 and 2340 and orthoBasic 5, the size becomes 5 * 2340 /
            // 1920, about 6.09, so the taller reference shows more world vertically.
            Camera.main.orthographicSize = orthoBasic * (resolutions[1].y / resolutions[0].y);
        }
    }

    void SetMatch()
    {
        var ratio = (float)Screen.height / Screen.width;
        Debug.Log("Scale " + ratio.ToString());
        if (ratio > 1.78f)
        {
            var x = (2.1655f - ratio) * 2.6f;
            var s = Mathf.Lerp(0.6f, 0.95f, x);

            canvasScaler.matchWidthOrHeight = s;
            scalerValue = s;
        }
        else
        {
            canvasScaler.matchWidthOrHeight = 1;
            scalerValue = 1;
        }
    }

}
