/*
 * Anchors a child named SafeArea to the device's safe area, measured against the canvas's pixel
 * rect. The first fit runs after the first frame ends and sets Initialized. After that, each frame
 * refits only when Screen.safeArea differs from the last one applied.
 */
using System.Collections;
using UnityEngine;

namespace CyveTix.Game.UI
{
    public class UISafeRect : MonoBehaviour
    {
        /// <summary>
        /// This starts at Rect.zero, and Update does nothing before initialization, so the
        /// comparison in Update is made only after a real fit.
        /// </summary>
        private Rect lastSafeArea = Rect.zero;
        private bool initialized;
        private Canvas canvas;
        private UnityEngine.UI.CanvasScaler canvasScaler;
        private RectTransform safeAreaTransform;

        public bool Initialized { get { return initialized; } }

        private void Awake()
        {
            canvas = GetComponent<Canvas>();
            canvasScaler = GetComponent<UnityEngine.UI.CanvasScaler>();
            safeAreaTransform = transform.Find("SafeArea") as RectTransform;
        }

        // Use this for initialization
        private void Start()
        {
            StartCoroutine(InitializeSafeArea());
        }

        private IEnumerator InitializeSafeArea()
        {
            yield return new WaitForEndOfFrame();
            ApplySafeArea();
            initialized = true;
        }

        // Update is called once per frame
        void Update()
        {
            if (initialized && lastSafeArea != GetSafeArea())
            {
                ApplySafeArea();
            }
        }

        private void ApplySafeArea()
        {
            lastSafeArea = GetSafeArea();

            Vector2 minimum = lastSafeArea.position;
            Vector2 maximum = lastSafeArea.position + lastSafeArea.size;

            // Dividing by the canvas's pixel size, not the screen's, makes the anchors fractions
            // of the canvas. On a 1080×1920 canvas, a safe area from y 96 to 1824 gives anchors
            // 0.05 to 0.95.
            minimum.x /= canvas.pixelRect.width;
            minimum.y /= canvas.pixelRect.height;
            maximum.x /= canvas.pixelRect.width;
            maximum.y /= canvas.pixelRect.height;

            safeAreaTransform.anchorMin = minimum;
            safeAreaTransform.anchorMax = maximum;
        }

        public static Rect GetSafeArea()
        {
            return Screen.safeArea;
        }
    }
}
