/*
 * Fits the RectTransform to the device's safe area once, on wake, by turning Screen.safeArea from
 * pixels into anchor fractions of the screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    public class UIRectTransformSafeArea : MonoBehaviour
    {
        private RectTransform rectTransform;
        private Rect safeArea;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            safeArea = Screen.safeArea;

            ApplySafeArea(safeArea);
        }
        
        private void ApplySafeArea(Rect area)
        {
            Vector2 minimum = area.position;
            Vector2 maximum = area.position + area.size;

            // Example: on a 1000×2000 screen, a safe area starting at y 100 with height 1800 gives
            // vertical anchors from 0.05 to 0.95.
            minimum.x /= Screen.width;
            minimum.y /= Screen.height;
            maximum.x /= Screen.width;
            maximum.y /= Screen.height;

            rectTransform.anchorMin = minimum;
            rectTransform.anchorMax = maximum;
        }
    }
}
