/*
 * Polls Screen.orientation from a coroutine started on wake, every delay seconds, until the object
 * is destroyed. When the orientation differs from the stored one, the RectTransform is inset by
 * the four offsets and a static event is raised. Only the two landscape orientations change the
 * offsets, and in landscape right the left/right and top/bottom offsets trade places.
 */
using UnityEngine;

namespace CyveTix.Game.UI
{
    public class UIRectTransformSetup : MonoBehaviour
    {
        public static event OnOrientationChanged OrientationChanged;

        public float delay = 0.1f;
        private bool alive = true;

        public float LeftOffset;
        public float RightOffset;
        public float TopOffset;
        public float BottomOffset;

        private RectTransform rectTransform;
        /// <summary>
        /// This field is public and serialized, so if its preset value equals the starting
        /// orientation, no offsets are applied until the orientation changes.
        /// </summary>
        public ScreenOrientation orientation;
        private bool isIPhone;

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            StartCoroutine(CheckForChange());
        }

        System.Collections.IEnumerator CheckForChange()
        {
            while (alive == true)
            {
                if (orientation != Screen.orientation)
                {
                    orientation = Screen.orientation;
                    SetRectTransformState();
                    //判断是否有绑定事件
                    if (OrientationChanged != null)
                    {
                        OrientationChanged(orientation);
                    }
                }
                yield return new WaitForSeconds(delay);
            }
        }

        private void SetRectTransformState()
        {
            switch (orientation)
            {
                case ScreenOrientation.LandscapeLeft:
                    rectTransform.offsetMin = new Vector2(LeftOffset, BottomOffset);
                    rectTransform.offsetMax = new Vector2(-RightOffset, -TopOffset);
                    break;
                case ScreenOrientation.LandscapeRight:
                    // Example: with LeftOffset 10 and RightOffset 40, the left inset here is 40
                    // and the right inset is 10.
                    rectTransform.offsetMin = new Vector2(RightOffset, TopOffset);
                    rectTransform.offsetMax = new Vector2(-LeftOffset, -BottomOffset);
                    break;
            }
        }

        private void OnDestroy()
        {
            alive = false;
        }
    }
}
