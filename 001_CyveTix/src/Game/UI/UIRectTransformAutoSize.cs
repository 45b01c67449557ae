/*
 * Resizes this object's RectTransform once, on wake, to fit its direct children. On each axis
 * marked for auto-size the size is the sum of the children's preferred sizes, and on any other
 * axis the current size is kept. Only children that carry an ILayoutElement count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    public class UIRectTransformAutoSize : MonoBehaviour
    {
        public bool autoSizeWidth = true; 
        public bool autoSizeHeight = true;
        
        private RectTransform rectTransform;

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            CalculateSize();
        }

        void CalculateSize()
        {
            Vector2 sizeDelta = rectTransform.sizeDelta;
            Vector2 size = Vector2.zero;
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                ILayoutElement element = gameObject.transform.GetChild(i).GetComponent<ILayoutElement>();
                if (rectTransform != null && element != null)
                {
                    if (autoSizeWidth == true)
                    {
                        size.x += element.preferredWidth;
                    }
                    else
                    {
                        size.x = sizeDelta.x;
                    }

                    if (autoSizeHeight == true)
                    {
                        size.y += element.preferredHeight;
                    }
                    else
                    {
                        size.y = sizeDelta.y;
                    }
                }
            }
            // Example: two such children preferring heights 40 and 60 give a height of 100. With
            // no qualifying child nothing is set in the loop, so both axes end at zero, auto-size
            // or not.
            rectTransform.sizeDelta = size;
        }
    }
}
