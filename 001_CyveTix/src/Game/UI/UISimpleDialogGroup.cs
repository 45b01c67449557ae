/*
 * Registry of named dialogs in a scene. Awake sets the static Instance and calls Init on each
 * listed dialog, which hides it and caches its Animator. Show finds a dialog by key and forwards
 * the callback and data to it. When no dialog has that key, Show runs the callback right away,
 * passing -1 to int callbacks, so callers still get their callback.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CyveTix.Game.UI
{
    public class UISimpleDialogGroup : MonoBehaviour
    {
        public static UISimpleDialogGroup Instance { get; private set; }

        [System.Serializable]
        public class UIDialogItem
        {
            public string key;
            public UISimpleDialog dialog;
        }

        [SerializeField]
        public List<UIDialogItem> items = new List<UIDialogItem>();

        void Awake()
        {
            // Overwritten by each group that wakes, so with several groups the last one's Awake
            // wins.
            Instance = this;
            foreach (UIDialogItem item in items)
            {
                item.dialog.Init();
            }
        }

        /// <summary>
        /// Ordinal match on key where the first entry wins. Returns null when no item matches.
        /// </summary>
        UIDialogItem FindItem(string name)
        {
            foreach (UIDialogItem item in items)
            {
                if (string.Equals(item.key, name))
                {
                    return item;
                }
            }

            return null;
        }

        public void Show(string name, UnityEngine.Events.UnityAction action)
        {
            UIDialogItem item = FindItem(name);
            if (item != null)
            {
                item.dialog.Show(action);
            }
            else
            {
                action();
            }
        }

        public void Show(string name, UnityEngine.Events.UnityAction<int> action)
        {
            UIDialogItem item = FindItem(name);
            if (item != null)
            {
                item.dialog.Show(action);
            }
            else
            {
                action(-1);
            }
        }

        public void Show(string name, Dictionary<string, object> data, UnityEngine.Events.UnityAction action)
        {
            UIDialogItem item = FindItem(name);
            if (item != null)
            {
                item.dialog.Show(data, action);
            }
            else
            {
                action();
            }
        }

        public void Show(string name, Dictionary<string, object> data, UnityEngine.Events.UnityAction<int> action)
        {
            UIDialogItem item = FindItem(name);
            if (item != null)
            {
                item.dialog.Show(data, action);
            }
            else
            {
                action(-1);
            }
        }

        /// <summary>
        /// True if at least one listed dialog is active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                foreach (UIDialogItem item in items)
                {
                    if (item.dialog.IsActive)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsActiveDialog(string name)
        {
            UIDialogItem item = FindItem(name);
            if (item == null)
            {
                return false;
            }
            return item.dialog.IsActive;
        }

        /// <summary>
        /// Reparents t under this group. worldPositionStays decides whether t keeps its world
        /// position or its local one.
        /// </summary>
        public void AddChild(Transform t, bool worldPositionStays)
        {
            t.SetParent(transform, worldPositionStays);
        }
    }
}
