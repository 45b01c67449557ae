/*
 * Adjusts a canvas and its camera so UI built for a reference resolution fits inside the device's
 * safe area. On wake it caches the canvas, scaler, camera and the UISafeAreaTransform children,
 * and records the starting resolution and orthographic size. After the first frame ends it
 * computes the layout and sets Initialized, and later frames recompute it whenever Screen.safeArea
 * differs from the last one used. Each recompute enlarges the reference resolution, shifts the
 * safe-area transforms, and moves and resizes the camera.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    public class UISafeArea : MonoBehaviour
    {
        private Rect lastSafeArea = Rect.zero;
        private bool initialized;
        private Canvas canvas;
        private CanvasScaler canvasScaler;
        private Camera canvasCamera;
        private Vector2 areaOffset;
        private UISafeAreaTransform safeAreaTransform;
        private UISafeAreaTransform safeWideTransform;
        /// <summary>
        /// These values are kept from wake so every recompute scales from the same base rather than
        /// from its own previous result.
        /// </summary>
        private Vector2 originalResolution;
        private float originalOrthoSize;
        private float canvasFactor;

        public bool Initialized { get { return initialized; } }
        public Vector2 ReferenceResolution { get { return canvasScaler.referenceResolution; } }

        void Awake()
        {
            canvas = GetComponent<Canvas>();
            canvasScaler = GetComponent<CanvasScaler>();
            canvasCamera = canvas.worldCamera;
            safeAreaTransform = GetComponentInChildren<UISafeAreaTransform>();
            Transform safeArea = transform.Find("SafeWide");
            if (safeArea != null)
            {
                safeWideTransform = safeArea.GetComponent<UISafeAreaTransform>();
            }
            originalResolution = canvasScaler.referenceResolution;
            originalOrthoSize = canvasCamera.orthographicSize;
        }

        void Start()
        {
            StartCoroutine(InitializeSafeArea());
        }

        IEnumerator InitializeSafeArea()
        {
            yield return new WaitForEndOfFrame();
            CalculateResolution();
            initialized = true;
        }

        private void CalculateCameraOrthoSize()
        {
            // Keeps reference pixels per world unit constant. With an original height of 1920 and
            // size 960 the factor is 2, so a reference height of 2133.3 gives a size of about
            // 1066.7.
            float factor = originalResolution.y / originalOrthoSize;
            canvasCamera.orthographicSize = canvasScaler.referenceResolution.y / factor;
        }

        private void CalculateCameraPosition()
        {
            canvasCamera.transform.position = -(areaOffset * 0.5f);
        }

        private void CalculateResolution()
        {
            lastSafeArea = GetSafeArea();

            Vector2 minRect = lastSafeArea.position;
            Vector2 maxRect = lastSafeArea.position + lastSafeArea.size;

            minRect.x /= Screen.width;
            minRect.y /= Screen.height;
            maxRect.x /= Screen.width;
            maxRect.y /= Screen.height;

            Vector2 anchorMin = minRect;
            Vector2 anchorMax = maxRect;
            Vector2 areaSize = anchorMax - anchorMin;
            // Example: with an original 1080×1920 and a safe area 0.9 of the screen high, the
            // reference becomes 1080×2133.3, so 1920 pixels of content fill the safe part.
            Vector2 resolutionSize = new Vector2(originalResolution.x / areaSize.x, originalResolution.y / areaSize.y);
            canvasScaler.referenceResolution = resolutionSize;
            canvasFactor = Mathf.Max(resolutionSize.x / originalResolution.x, resolutionSize.y / originalResolution.y);

            Vector2 minOffset = anchorMin;
            Vector2 maxOffset = Vector2.one - anchorMax;
            // The offset is half the difference between the bottom-left and top-right margins.
            // Margins of 0.08 and 0.02 with a factor of 1.111 give 0.06×0.5×1.111×1920 ≈ 64 pixels
            // in y, and equal margins give zero.
            Vector2 offset = (minOffset - maxOffset) * 0.5f * canvasFactor;
            offset.x *= originalResolution.x;
            offset.y *= originalResolution.y;
            areaOffset = offset;
            safeAreaTransform.Position = areaOffset;
            if (safeWideTransform != null)
            {
                safeWideTransform.Position = areaOffset;
            }
            CalculateCameraOrthoSize();
            CalculateCameraPosition();
        }

        void Update()
        {
            if (initialized && lastSafeArea != GetSafeArea())
            {
                CalculateResolution();
            }
        }

        public Rect GetSafeArea()
        {
            return Screen.safeArea;
        }
    }
}
