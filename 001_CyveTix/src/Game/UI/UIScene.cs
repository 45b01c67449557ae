/*
 * Marks the root of a UI scene. It registers with UIManager for input events, turns Escape into a
 * back-button event and wraps interactivity in its CanvasGroup. Static helpers start scene
 * transitions through UISceneTransition and read the scene history that UIManager keeps. Each
 * instance sets the static current scene when it wakes.
 */
using CyveTix.Audio;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CyveTix.Game.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class UIScene : UIElement, UIEventListener
    {
        [Header("Scene Switch Properties")]
        public Color SceneSwitchColor = Color.black;
        public float SceneSwitchTime = 1f;

        [Serializable]
        public class BackButtonEvent : UnityEvent { }

        [Header("")]
        [FormerlySerializedAs("BackButton")]
        [SerializeField]
        private BackButtonEvent m_BackButton = new BackButtonEvent();

        private CanvasGroup canvasGroup;

        /// <summary>
        /// Holds whichever UIScene ran Awake most recently; UISceneTransition passes it to its
        /// state-change listeners.
        /// </summary>
        public static UIScene current { get; private set; }

        //可交互的
        //为了减少Awake解决顺序问题
        public bool Interactable
        {
            // Before Awake finds the CanvasGroup, the getter returns false and the setter does
            // nothing.
            get { return (canvasGroup != null) ? canvasGroup.interactable : false; }
            set { if (canvasGroup != null) { canvasGroup.interactable = value; } }
        }

        void UIEventListener.OnEvent(Event @event)
        {
            //https://docs.unity3d.com/ScriptReference/EventType.html
            //event eventtype  keycode
            switch (@event.type)
            {
                case EventType.KeyDown:
                    if (@event.keyCode == KeyCode.Escape)
                    {
                        // GetPersistentEventCount counts only listeners set up in the Inspector.
                        // Escape is therefore consumed and handled only when such a listener
                        // exists, and listeners added in code alone do not trigger it.
                        if (m_BackButton.GetPersistentEventCount() > 0)
                        {
                            @event.Use();
                            m_BackButton.Invoke();
                        }
                    }
                    break;
            }
        }

        private void Awake()
        {
            current = this;
            UIManager.Instance.AddEventListener(this);

            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                // This is a fallback, since RequireComponent normally supplies the CanvasGroup.
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }

        }

        private void OnEnable()
        {
            UIManager.Instance.AddEventListener(this);
        }

        private void OnDisable()
        {
            UIManager.Instance.RemoveEventListener(this);
        }

        public void SwitchScene(string scene)
        {
            // Plays sound index 0 before starting the fade, using this scene's configured color
            // and time.
            AudioManager.PlaySound(0);
            UISceneTransition.SwitchScene(scene, SceneSwitchColor, SceneSwitchTime);
        }

        public static void LoadScene(string scene, Color? color = default(Color?), float time = 1.0f)
        {
            Color cachedColor = color.HasValue ? color.Value : Color.black;
            UISceneTransition.SwitchScene(scene, cachedColor, time);
        }

        public static void LoadSceneAdditive(string scene, Color? color = default(Color?), float time = 1.0f)
        {
            Color cachedColor = color.HasValue ? color.Value : Color.black;
            UISceneTransition.SwitchSceneAdditive(scene, cachedColor, time);
        }

        //默认返回前一个场景
        public static void GoBack()
        {
            // A null scene makes UISceneTransition take the previous scene from UIManager and drop
            // the current one from its history.
            LoadScene(null);
        }

        //场景信息
        public static string CurrentScene { get { return UIManager.Instance.CurrentScene; } }
        public static string PreviousScene { get { return UIManager.Instance.PreviousScene; } }
        public static string LastScene { get { return UIManager.Instance.LastScene; } }

    }
}
