/*
 * Base for timed notification panels driven by an Animator. Subclasses set the protected
 * properties and call Show, which positions and reveals the panel and schedules Hide. Delete then
 * runs Callback and either destroys the object or, when HasMessage reports another message, resets
 * the animator to its idle state and loads that message with SetMessage.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CyveTix.Game.UI
{
    public class UINotification : UIElement
    {
        public enum NotifyPosition
        {
            Top,
            Center,
            Bottom
        };

        protected string Message { get; set; }
        protected float NotifyTime { get; set; }
        protected Color? BackgroundColor { get; set; }
        protected Color? FontColor { get; set; }
        protected NotifyPosition NotifyPos { get; set; }

        private Animator animator;

        protected UnityAction Callback;

        protected virtual void Initialize() { }
        protected virtual void ShowPanel() { }
        protected virtual void HidePanel() { }
        protected virtual bool HasMessage() { return false; }
        protected virtual void SetMessage() { }

        void Awake()
        {
            animator = GetComponentInChildren<Animator>();
            DontDestroyOnLoad(gameObject);
        }

        void SetNotifyPosition(NotifyPosition position)
        {
            if (animator != null)
            {
                // Maps the position to the animator's Position integer: Top 1, Center 2, Bottom 3.
                switch (position)
                {
                    case NotifyPosition.Top:
                        animator.SetInteger("Position", 1);
                        break;
                    case NotifyPosition.Center:
                        animator.SetInteger("Position", 2);
                        break;
                    case NotifyPosition.Bottom:
                        animator.SetInteger("Position", 3);
                        break;
                    default:
                        break;
                }
            }
        }

        protected void Show()
        {
            Initialize();
            SetNotifyPosition(NotifyPos);
            ShowPanel();

            if (animator != null)
            {
                animator.SetBool("Visible", true);
            }

            // Invoke calls Hide by name after the delay, so NotifyTime 2 hides the panel after 2.5
            // seconds.
            Invoke("Hide", NotifyTime + 0.5f);
        }

        protected void Hide()
        {
            HidePanel();

            if (animator != null)
            {
                animator.SetBool("Visible", false);
            }
        }

        protected void Delete()
        {
            if (Callback != null)
            {
                // Runs on every Delete, including before a queued message is shown.
                Callback();
            }

            // The base HasMessage returns false, so without an override the notification is
            // destroyed after one showing.
            if (HasMessage() == false)
            {
                Destroy(gameObject);
            }
            else
            {
                animator.Play("NotifyPanel_Idle");
                SetMessage();
            }
        }
    }
}
