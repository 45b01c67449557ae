/*
 * Copies the height of contentRect into this object's LayoutElement preferred height once at
 * Start, so a parent layout sizes the element to that content.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    [System.Serializable]
    public class UIChildLayoutElement : MonoBehaviour {

        [SerializeField]
        public RectTransform contentRect;

        [SerializeField]
        public float maxHeight;

    	// Use this for initialization
    	void Start ()
        {
            GetComponent<LayoutElement>().preferredHeight = contentRect.sizeDelta.y;
    	}
    }
}
