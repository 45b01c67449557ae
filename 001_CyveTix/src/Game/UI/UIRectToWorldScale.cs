/*
 * Scales and moves this transform to match a UI rect as seen through the canvas camera, waiting
 * until the end of the frame before measuring and then calling the action. Unlike
 * UICameraOrthoFitter, the callback therefore runs at the end of the frame rather than
 * immediately, and the object must be active for the coroutine to start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

namespace CyveTix.Game.UI
{
    public class UIRectToWorldScale : UIElement {

        [System.Serializable]
        public enum Match
        {
            Width,
            Height
        }

        public Vector2 WorldPosition
        {
            get
            {
                return transform.position;
            }

            set
            {
                // Assigning a Vector2 sets z to 0.
                transform.position = value;
            }
        }

        public float Scale { get; private set; }

        public bool IsActive
        {
            get
            {
                return gameObject.activeSelf;
            }
            set
            {
                gameObject.SetActive(value);
            }
        }

        public RectTransform rectTransform;

        public float WorldUnits = 1;

        private CanvasScaler canvasScaler;
        public Canvas canvas;

        public Match match;

        void Awake()
        {
            canvasScaler = canvas.GetComponent<CanvasScaler>();
        }

        public override void Initialize(UnityEngine.Events.UnityAction action)
        {
            Execute(action);
        }

        public float GetScaleValue()
        {
            float averageScale = Mathf.Lerp(
                canvasScaler.referenceResolution.x,
                canvasScaler.referenceResolution.y,
                canvasScaler.matchWidthOrHeight);

            // Twice the orthographic size is the visible world height.
            float unitsSize = canvas.worldCamera.orthographicSize * 2;

            float newScale = 0;

            switch (match)
            {
                case Match.Width:
                    newScale = rectTransform.rect.width / averageScale;
                    break;
                case Match.Height:
                    newScale = rectTransform.rect.height / averageScale;
                    break;
            }

            // With reference 1080 and match 0, rect width 540, orthographic size 5 and WorldUnits
            // 1, the result is (540 / 1080) × 10 / 1 = 5.
            return (newScale * unitsSize) / WorldUnits;
        }

        private IEnumerator UpdateTransform(UnityAction action)
        {
            // Waiting until the end of the frame lets layout settle rect sizes before they are
            // read.
            yield return new WaitForEndOfFrame();

            Scale = GetScaleValue();

            transform.localScale = new Vector3(Scale, Scale, Scale);

            // Copies the rect's world position, losing its z through WorldPosition.
            WorldPosition = rectTransform.position;
            Debug.Log("Pos: " + WorldPosition);
            action();
        }

        public override void Execute(UnityAction action)
        {
            StartCoroutine(UpdateTransform(action));
        }
    }
}
