/*
 * Asset listing UI element prefabs, loaded once from Resources and looked up by exact runtime
 * type. FindElement returns the listed prefab itself, while CreateElement returns a new clone of
 * it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CyveTix.Game.UI
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "UIElementList", menuName = "UIElementList", order = 1)]
    public class UIElementList : ScriptableObject {

        private static UIElementList elements;
        public static UIElementList Elements
        {
            get
            {
                // Resources.Load returns null for a missing asset, so elements stays null and the
                // load is retried on the next access.
                if (elements == null)
                {
                    try
                    {
                        elements = Resources.Load<UIElementList>("UIElementList");
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log("Failed to load economy settings: " + e.Message);
                    }
                }

                return elements;
            }
        }

        [Header("Included UI Elements")]
        [SerializeField]
        List<UIElement> mElements = new List<UIElement>();

        private UIElement Find(System.Type type)
        {
            foreach(UIElement element in mElements)
            {
                // Exact type comparison: a subclass instance does not match a request for its base
                // type, and with duplicates the first listed entry wins.
                if(element.GetType() == type)
                {
                    return element;
                }
            }

            return null;
        }

        private T Create<T>() where T: UIElement
        {
            UIElement element = Find(typeof(T));

            if (element != null)
            {
                return (T)Instantiate(element);
            }

            // Null rather than a clone when no listed element has type T.
            return null;
        }

        public static T FindElement<T>() where T: UIElement
        {
            return (T)Elements.Find(typeof(T));
        }

        public static T CreateElement<T>() where T : UIElement
        {
            return Elements.Create<T>();
        }
    }
}
