/*
 * Persistent singleton that keeps a stack of scene names for back navigation, records the most
 * recently unloaded scene, and passes each IMGUI event only to the most recently registered
 * listener. Instance creates the object on first use; its Awake subscribes to the scene callbacks
 * and keeps the object across scene loads, while any later copy does not subscribe.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

namespace CyveTix.Game.UI
{
    public class UIManager : MonoBehaviour
    {
        int ActiveScene = 1;
        
        List<string> ActiveScenes = new List<string>();

        static UIManager instance;
        public static UIManager Instance
        {
            get
            {
                if(instance == null)
                {
                    // Adding the component runs Awake at once, which already sets instance, so
                    // this assignment stores the same component.
                    instance = new GameObject("UIManager", typeof(UIManager)).GetComponent<UIManager>();
                }

                return instance;
            }
        }

        List<UIEventListener> eventListeners = new List<UIEventListener>();

        private int FindSceneIndex(string scene)
        {
            if(string.IsNullOrEmpty(scene) == false)
            {
                return ActiveScenes.IndexOf(scene);
            }

            // Null or empty names get -1, so AddScene appends them without a lookup.
            return -1;        
        }
        public void DelScene()
        {
            if (ActiveScenes.Count > 0)
            {
                // Pops the current scene; does nothing when the stack is empty.
                ActiveScenes.RemoveAt(ActiveScenes.Count - 1);
            }
        }
        public void AddScene(string scene)
        {
            int index = FindSceneIndex(scene);

            if (index == -1)
            {
                ActiveScenes.Add(scene);
            }
            else
            {
                // Re-entering a scene already on the stack drops everything above it, so [Menu,
                // Shop, Item] plus Shop gives [Menu, Shop]; the scene is not added a second time.
                int start = index + 1;
                int count = ActiveScenes.Count - start;

                if (count > 0)
                {
                    ActiveScenes.RemoveRange(start, count);
                }
            }
        }

        public string PreviousScene
        {
            get
            {
                // Empty string when there is no scene below the current one.
                if (ActiveScenes.Count <= 1)
                {
                    return "";
                }

                return ActiveScenes[ActiveScenes.Count - 2];
            }
        }

        public string CurrentScene
        {
            get
            {
                if (ActiveScenes.Count <= 0)
                {
                    return "";
                }

                return ActiveScenes[ActiveScenes.Count - 1];
            }
        }

        public string LastScene { get; set; }
        
    	void OnDestroy()
        {
            SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
            SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
            SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;
        }
        
        void Awake ()
        {
            if (instance == null)
            {
                instance = this;

                SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
                SceneManager.sceneLoaded += SceneManager_sceneLoaded;
                SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;

                DontDestroyOnLoad(gameObject);
            }
        }

        private void SceneManager_sceneUnloaded(Scene scene)
        {
            // Holds the most recently unloaded scene; loading another scene does not clear it.
            Instance.LastScene = scene.name;
        }

        private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
        {
        }

        private void SceneManager_activeSceneChanged(Scene fromScene, Scene toScene)
        {        
        }

        public void AddEventListener(UIEventListener listener)
        {
            // Duplicates are ignored, so a listener added again keeps its original place in the
            // stack.
            if (eventListeners.Contains(listener) == false)
            {
                eventListeners.Add(listener);
            }
        }

        public void RemoveEventListener(UIEventListener listener)
        {
            if (eventListeners.Contains(listener))
            {
                eventListeners.Remove(listener);
            }
        }

        void OnGUI()
        {
            if (Event.current != null)
            {
                if (eventListeners.Count > 0)
                {
                    // OnGUI can run several times per frame, once per event; each event goes only
                    // to the last listener added, so the topmost dialog takes input and the others
                    // get none.
                    eventListeners[eventListeners.Count - 1].OnEvent(Event.current);
                }
            }
        }
    }
}
