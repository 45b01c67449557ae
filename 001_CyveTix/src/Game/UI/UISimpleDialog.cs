/*
 * Base for a dialog whose visibility is its GameObject's active state. Show stores a callback,
 * plain or taking an int, plus optional data, and activates the dialog. Hide deactivates it and
 * then runs the callbacks. Close only deactivates, and Escape triggers Close unless DoNotClose is
 * set. action_value is passed to the int callback and stays 0 unless a subclass changes it.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

namespace CyveTix.Game.UI
{
    [System.Serializable]
    public class UISimpleDialog : MonoBehaviour
    {
        protected UnityAction action;
        protected UnityAction<int> action_x;
        protected int action_value;

        protected Animator animator;
        protected Dictionary<string, object> data;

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

        protected bool DoNotClose;

        protected virtual void UpdateDialog()
        {
        }

        public virtual void Close()
        {
            IsActive = false;
        }

        public virtual void Init()
        {
            IsActive = false;
            animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Without an Animator it deactivates at once. With one, it only starts the animation and
        /// leaves the object active.
        /// </summary>
        protected void HideAnimation(string animation)
        {
            if (animator != null)
            {
                animator.Play(animation);
            }
            else
            {
                IsActive = false;
            }
        }

        protected void ShowAnimation(string animation)
        {
            if (animator != null)
            {
                animator.Play(animation);
            }

        }

        public virtual void Show(UnityAction action)
        {
            this.action = action;
            IsActive = true;
        }

        public virtual void Show(UnityAction<int> action)
        {
            this.action_x = action;
            IsActive = true;
        }

        public virtual void Show(Dictionary<string, object> data, UnityAction action)
        {
            this.action = action;
            this.data = data;
            IsActive = true;
        }

        public virtual void Show(Dictionary<string, object> data, UnityAction<int> action)
        {
            this.action_x = action;
            this.data = data;
            IsActive = true;
        }

        /// <summary>
        /// Runs both callbacks when both are set. Show does not clear the one it does not replace,
        /// so a callback from an earlier Show can still run.
        /// </summary>
        protected void CallAction()
        {
            if (action != null)
            {
                action();
            }

            if (action_x != null)
            {
                action_x(action_value);
            }
        }

        public void Hide()
        {
            IsActive = false;
            CallAction();
        }


        /// <summary>
        /// Unity calls Update only while the object is active, so Escape closes only a visible
        /// dialog.
        /// </summary>
        void Update()
        {
            if (!DoNotClose && Input.GetKeyDown(KeyCode.Escape))
            {
                Close();
            }

            UpdateDialog();
        }
    }
}
