/*
 * Forwards size changes of this RectTransform to an IRectTransformUpdate on the assigned parent
 * object. The component is looked up again on every change, so one added later is still found.
 */
using UnityEngine;
namespace CyveTix.Game.UI
{
    public class UIRectTransformUpdate : MonoBehaviour
    {
        public GameObject parent;
        private IRectTransformUpdate parentTransform;

        private void OnRectTransformDimensionsChange()
        {
            if (parent != null)
            {
                parentTransform = parent.GetComponent<IRectTransformUpdate>();
                if (parentTransform != null)
                {
                    parentTransform.UpdateTransform();
                }
            }
        }
    }
}
