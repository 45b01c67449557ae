/*
 * Runs a full-screen fade around a scene load or unload, one transition at a time. The static
 * entry points update UIManager's scene history and create a persistent object carrying this
 * component. Its Update steps a state machine from None through FadeIn, Opaque, FadeOut and
 * Transparent to Changed, raising StateChanged on each step, while a coroutine holds the scene
 * operation until the screen is opaque. OnGUI draws the fade texture on every GUI pass, and at
 * Changed the object clears the static instance and destroys itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CyveTix.Game.UI
{
    public class UISceneTransition : MonoBehaviour
    {
        
        private UITransitionState state;

        private Texture2D fadeTexture;
        private Color fadeColor;
        private float fadeTime;
        private float fadeSpeed;
        private float alpha;
        private string targetScene;

        private bool additive;
        private string leaveScene;
        public static event SceneTransitionStateChanged StateChanged;

        private AsyncOperation operation;

        private static UISceneTransition Instance { get; set; }

        public static void SwitchScene(string scene, Color fadeColor, float fadeTime = 1.0f)
        {
            // While a transition is running, further requests are ignored and the scene history is
            // left untouched.
            if (Instance == null)
            {
                // An empty scene means go back: the target becomes UIManager's previous scene and
                // the current one is dropped from the history. If the target is still empty, no
                // transition object is created.
                if (string.IsNullOrEmpty(scene))
                {
                    scene = UIManager.Instance.PreviousScene;
                    UIManager.Instance.DelScene();
                }
                else
                {
                    UIManager.Instance.AddScene(scene);
                }

                if (!string.IsNullOrEmpty(scene))
                {
                    // Awake marks the new object to survive scene loads, so the fade keeps drawing
                    // across the load.
                    GameObject instance = new GameObject("UISceneTransition", new[] { typeof(UISceneTransition) });
                    Instance = instance.GetComponent<UISceneTransition>();
                    Instance.fadeColor = fadeColor;
                    Instance.fadeTime = fadeTime;
                    Instance.targetScene = scene;
                }
            }
        }


        public static void SwitchSceneAdditive(string scene, Color fadeColor, float fadeTime = 1.0f)
        {
            if (Instance == null)
            {
                string leave = null;
                if (string.IsNullOrEmpty(scene))
                {
                    // Going back fades out the current scene, which is unloaded.
                    leave = UIManager.Instance.CurrentScene;
                    scene = UIManager.Instance.PreviousScene;
                    UIManager.Instance.DelScene();
                }
                else
                {
                    //添加场景，因为所有scene的都是叠加的，应该只叠加顶层的操作 除了回退是fade出当前场景
                    UIManager.Instance.AddScene(scene);
                }

                if (!string.IsNullOrEmpty(scene))
                {
                    GameObject instance = new GameObject("UISceneTransition", new[] { typeof(UISceneTransition) });
                    Instance = instance.GetComponent<UISceneTransition>();
                    Instance.fadeColor = fadeColor;
                    Instance.fadeTime = fadeTime;
                    Instance.targetScene = scene;
                    Instance.additive = true;
                    // A non-null leaveScene makes Update unload that scene rather than load
                    // targetScene, which is only recorded.
                    Instance.leaveScene = leave;
                }
            }
        }

        /// <summary>
        /// Unloads UIManager's current scene at once, with no fade and without changing the
        /// history.
        /// </summary>
        public static void UnloadScene()
        {
            string scene = UIManager.Instance.CurrentScene;
            if (scene != null)
            {
                SceneManager.UnloadSceneAsync(scene);
            }
        }

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            CreateTexture();
            // The fade-in and fade-out each take half of fadeTime. A fadeTime of 1 second gives a
            // speed of 2 alpha per second, so 0.5 s in and 0.5 s out, plus the load time spent
            // opaque.
            fadeSpeed = 2.0f / fadeTime;
        }

        void CreateTexture()
        {
            // A 2×2 texture of the fade color, stretched over the whole screen when drawn.
            fadeTexture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            fadeTexture.SetPixel(0, 0, fadeColor);
            fadeTexture.SetPixel(1, 0, fadeColor);
            fadeTexture.SetPixel(0, 1, fadeColor);
            fadeTexture.SetPixel(1, 1, fadeColor);
            fadeTexture.Apply();
        }

        void DrawTexture()
        {
            Color currentColor = GUI.color;
            // The texture is tinted white with the current alpha, so alpha alone sets how strongly
            // the fade color covers the screen. The previous GUI color is restored afterwards so
            // other GUI drawing is unaffected.
            GUI.color = new Color(1.0f, 1.0f, 1.0f, alpha);
            // A low GUI.depth draws this over OnGUI content from scripts with a higher depth.
            GUI.depth = -1500;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
            GUI.color = currentColor;
        }

        System.Collections.IEnumerator UnloadScene(string scene)
        {
            operation = SceneManager.UnloadSceneAsync(scene);
            // The unload is held back like a load: the loop below waits for progress 0.9 and an
            // opaque screen before letting it finish.
            operation.allowSceneActivation = false;
            //等待不透明之后
            while (operation.progress < 0.9f || state != UITransitionState.Opaque) { yield return null; }
            {
                //切换场景
                operation.allowSceneActivation = true;
                while (!operation.isDone)
                {
                    yield return null;
                }
                state = UITransitionState.FadeOut;
                CallStateChanged();
            }
        }

        System.Collections.IEnumerator LoadSceneAdditive()
        {
            //lodeSceneMode https://docs.unity3d.com/ScriptReference/SceneManagement.LoadSceneMode.html
            operation = SceneManager.LoadSceneAsync(targetScene, LoadSceneMode.Additive);
            // With activation held off, a load's progress stops at 0.9. That is why the wait below
            // tests that value together with the opaque state.
            operation.allowSceneActivation = false;

            //等待场景加载不透明之后
            while (operation.progress < 0.9f || state != UITransitionState.Opaque){ yield return null; }
            {
                operation.allowSceneActivation = true;
                while (!operation.isDone)
                {
                    yield return null;
                }
                state = UITransitionState.FadeOut;
                CallStateChanged();
            }
        }

        System.Collections.IEnumerator LoadScene()
        {
            operation = SceneManager.LoadSceneAsync(targetScene);
            operation.allowSceneActivation = false;

            //等待场景加载不透明之后
            while (operation.progress < 0.9f || state != UITransitionState.Opaque){ yield return null; }
            {
                operation.allowSceneActivation = true;
                while (!operation.isDone)
                {
                    yield return null;
                }
                // Fading out starts only after the scene operation is done, so the scene change
                // happens behind a fully opaque screen.
                state = UITransitionState.FadeOut;
                CallStateChanged();
            }
        }

        void OnGUI()
        {
            DrawTexture();
        }

        void CallStateChanged()
        {
            if (StateChanged != null)
            {
                // Listeners get the scene that last ran UIScene.Awake, along with the new state.
                StateChanged(UIScene.current, state);
            }
        }

        // Update is called once per frame
        void Update()
        {
            switch (state)
            {
                case UITransitionState.None:
                    {
                        // The first Update starts both the fade and the scene operation in the
                        // same frame.
                        state = UITransitionState.FadeIn;
                        CallStateChanged();
                        if (additive)
                        {
                            StartCoroutine(leaveScene != null ? UnloadScene(leaveScene) : LoadSceneAdditive());
                        }
                        else
                        {
                            StartCoroutine(LoadScene());
                        }

                        break;
                    }
                case UITransitionState.FadeIn:
                    {
                        alpha += fadeSpeed * Time.deltaTime;
                        // Alpha is clamped at 1, and the state then waits at Opaque until the
                        // coroutine moves it to FadeOut.
                        if (alpha >= 1.0f)
                        {
                            alpha = 1.0f;
                            state = UITransitionState.Opaque;
                            CallStateChanged();

                        }
                        break;
                    }
                case UITransitionState.FadeOut:
                    {
                        alpha -= fadeSpeed * Time.deltaTime;
                        if (alpha <= 0.0f)
                        {
                            alpha = 0.0f;
                            state = UITransitionState.Transparent;
                            CallStateChanged();
                        }
                        break;
                    }
                case UITransitionState.Transparent:
                    {
                        // Transparent lasts one frame, so listeners see both Transparent and
                        // Changed before cleanup.
                        state = UITransitionState.Changed;
                        CallStateChanged();
                        break;
                    }
                case UITransitionState.Changed:
                    {
                        // Clearing the static instance lets the next SwitchScene call start a
                        // transition.
                        Instance = null;
                        Destroy(fadeTexture);
                        Destroy(gameObject);
                        break;
                    }
            }
        }
    }
}
