/*
 * Base for modal dialogs that register with UIManager for input, record one button response, and
 * pass it to callbackResponse when the object is destroyed. Subclasses call Show to open and
 * SendResponse to close. The static Counter rises in Show and falls in DestroyDialog, and IsOpen
 * reports whether it is above zero. Escape presses reach a dialog only while it is the newest
 * UIManager listener.
 */
using CyveTix.Audio;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    public class UIModalDialog : UIElement, UIEventListener
    {
        [Serializable]
        public class BackButtonEvent : UnityEvent
        {
        }

        protected UnityEngine.Events.UnityAction<int> callbackResponse;
        protected Animator animator;
        /// <summary>
        /// -1 is what the callback receives if the dialog is destroyed before any response is sent.
        /// </summary>
        protected int m_selectedButton = -1;

        /// <summary>
        /// FormerlySerializedAs lets data saved under the name BackButton load into this field.
        /// </summary>
        [FormerlySerializedAs("BackButton"), SerializeField]
        private BackButtonEvent m_BackButton = new BackButtonEvent();
        private bool m_responseSended;
        private bool m_ready;

        private static int Counter = 0;
        public static bool IsOpen
        {
            get { return Counter > 0; }
        }

        /// <summary>
        /// Background alpha on a 0–255 scale; 180 gives 180 / 255 ≈ 0.71.
        /// </summary>
        public static int Opaque = 180;
        protected Image backgroundImage;

        public AudioClip menuOpenSound;
        public AudioClip menuCloseSound;
        public AudioClip menuButtonSound;


        protected virtual void Initialize() { }
        protected virtual void ShowDialog()
        {
        }
        protected virtual void HideDialog()
        {
        }
        protected virtual void DestroyDialog()
        {
            Counter--;
            Destroy(gameObject);
        }

        void Awake()
        {
            DontDestroyOnLoad(gameObject);

            Transform backgroundTransform = transform.Find("Background");

            if (backgroundTransform != null)
            {
                backgroundImage = backgroundTransform.GetComponent<Image>();
            }

            if(backgroundImage != null)
            {
                Color backgroundColor = backgroundImage.color;
                backgroundColor.a = Opaque / 255f;
                backgroundImage.color = backgroundColor;
            }

            animator = GetComponent<Animator>();

            CanvasGroup canvasGrp = GetComponent<CanvasGroup>();

            if (canvasGrp != null)
            {
                // Starts fully transparent; nothing in this class raises the alpha again.
                canvasGrp.alpha = 0;
            }
        }

        protected void Show()
        {
            Counter++;
            Initialize();        
            ShowDialog();
            PlayOpenSound();
        }

        private bool isQuitting;
        void OnApplicationQuit()
        {        
            // Unity sends OnApplicationQuit before destroying objects on quit, so OnDestroy then
            // skips the callback and UIManager.Instance, which could otherwise create a new
            // manager during teardown.
            isQuitting = true;
        }

        void OnDestroy()
        {
            if (isQuitting == false)
            {
                if (callbackResponse != null)
                {
                    // Runs once, on destruction, with the selected button or -1.
                    callbackResponse(m_selectedButton);
                }

                UIManager.Instance.RemoveEventListener(this);

                DestroyDialog();
            }        
        }

        void Start()
        {
            if (m_ready == false)
            {
                m_ready = true;
                UIManager.Instance.AddEventListener(this);
            }
        }

        void UIEventListener.OnEvent(Event @event)
        {
            EventType eventType = @event.type;

            if (eventType == EventType.KeyDown)
            {
                if (@event.keyCode == KeyCode.Escape)
                {
                    // GetPersistentEventCount counts only listeners set in the inspector, so
                    // listeners added with AddListener at runtime do not enable Escape handling.
                    if (m_BackButton.GetPersistentEventCount() > 0)
                    {
                        // Use marks the event as consumed, so later IMGUI code in the same pass
                        // sees it as used.
                        @event.Use();
                        m_BackButton.Invoke();
                    }
                }
            }
        }

        protected void PlayButtonSound()
        {
            if (menuButtonSound != null)
            {
                AudioManager.PlaySound(menuButtonSound, 1f);
            }
        }

        protected void PlayOpenSound()
        {
            if (menuOpenSound != null)
            {
                AudioManager.PlaySound(menuOpenSound, 1f);
            }
        }

        protected void PlayCloseSound()
        {
            if (menuCloseSound != null)
            {
                AudioManager.PlaySound(menuCloseSound, 1f);
            }
        }

        public void SendResponse(int value)
        {
            // Only the first response counts; later calls, including those from
            // SendResponseNoSound, are ignored.
            if (m_responseSended == false)
            {
                PlayButtonSound();
                m_responseSended = true;
                m_selectedButton = value;
                HideDialog();
                PlayCloseSound();
            }
        }

        /// <summary>
        /// Same as SendResponse but without the button sound; the close sound still plays.
        /// </summary>
        public void SendResponseNoSound(int value)
        {
            if (m_responseSended == false)
            {
                m_responseSended = true;
                m_selectedButton = value;
                HideDialog();
                PlayCloseSound();
            }
        }
    }
}
