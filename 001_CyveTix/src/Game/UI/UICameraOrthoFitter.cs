/*
 * Sets the orthographic size of the canvas's world camera so that WorldUnits world units match the
 * chosen dimension of a UI rect, then calls the given action immediately. Awake must run first
 * because it caches the CanvasScaler that Execute reads, so the canvas must carry one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    public class UICameraOrthoFitter : UIElement {

        [System.Serializable]
        public enum Match
        {
            Width,
            Height
        }

        public RectTransform rectTransform;
        public Canvas canvas;
        public Match match;

        public float WorldUnits;
        private CanvasScaler canvasScaler;
        // Use this for initialization
        void Awake ()
        {
            canvasScaler = canvas.GetComponent<CanvasScaler>();
        }

        public override void Initialize(UnityEngine.Events.UnityAction action)
        {
            Execute(action);
        }

        public override void Execute(UnityEngine.Events.UnityAction action)
        {
            // Half of the reference size blended by matchWidthOrHeight; with reference 1080x1920
            // and match 0.5 this is 1500 / 2 = 750.
            float averageScale = Mathf.Lerp(
                canvasScaler.referenceResolution.x,
                canvasScaler.referenceResolution.y,
                canvasScaler.matchWidthOrHeight) / 2;

            float newScale = 0;

            switch (match)
            {
                case Match.Width:
                    newScale = averageScale / rectTransform.rect.width;
                    break;
                case Match.Height:
                    newScale = averageScale / rectTransform.rect.height;
                    break;
            }
            // With 750, a rect width of 1500 and WorldUnits 10, the size becomes 10 × 0.5 = 5.
            canvas.worldCamera.orthographicSize = WorldUnits * newScale;

            canvas.GetComponent<RectTransform>().ForceUpdateRectTransforms();

            action();
        }
    }
}
