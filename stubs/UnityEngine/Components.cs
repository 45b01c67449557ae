// Stand-in for Unity's built-in components and assets that the scripts use: Camera, Canvas,
// CanvasGroup, Animator, ParticleSystem, SpriteRenderer, Sprite, TextAsset. They keep their state;
// nothing is drawn. An Animator state may be given a length and an end event by the host, as a clip
// with an animation event would.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plain fields hold each component's and asset's state, and no drawing takes place. The
    /// Animator adds time to its current state in Tick, which the host loop calls each frame. It
    /// sends that state's end event once, when the clip length is reached.
    /// </summary>
    public class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_Aspect = -1f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in EngineHost.FindAll<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height); } }

        public float aspect
        {
            get { return m_Aspect > 0 ? m_Aspect : (float)pixelWidth / pixelHeight; }
            set { m_Aspect = value; }
        }

        /// <summary>
        /// This body is empty, unlike Unity, where Render draws the camera's view at once.
        /// </summary>
        public void Render() { }

        float UnitsPerPixel { get { return 2f * orthographicSize / pixelHeight; } }

        /// <summary>
        /// This always uses orthographic math and ignores the camera's rotation. Unity applies the
        /// camera's projection and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3(c.x + (position.x - pixelWidth / 2f) * u, c.y + (position.y - pixelHeight / 2f) * u, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3((position.x - c.x) / u + pixelWidth / 2f, (position.y - c.y) / u + pixelHeight / 2f, position.z - c.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) { return stateName == name; }
    }

    public class Animator : Behaviour
    {
        class Clip
        {
            public float length;
            public string endEvent;
        }

        [SerializeField] Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
        [SerializeField] string defaultState;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state;
        float stateTime;
        bool eventSent;

        public float speed { get; set; } = 1f;

        /// <summary>Host: the state's clip lasts length seconds, then sends endEvent to the object.</summary>
        public void SetClip(string stateName, float length, string endEvent = null)
        {
            clips[stateName] = new Clip { length = length, endEvent = endEvent };
        }

        /// <summary>Host: the state entered whenever the animator is enabled, as a controller's default state.</summary>
        public void SetDefaultState(string stateName) { defaultState = stateName; }

        void OnEnable()
        {
            if (defaultState != null) Play(defaultState);
        }

        /// <summary>
        /// This uses .NET string.GetHashCode, whose values need not match Unity's hashes. A hash
        /// only matches names through this stub's own StringToHash.
        /// </summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

        /// <summary>
        /// The layer argument is ignored, and only one state is tracked, unlike Unity's per-layer
        /// states. GetCurrentAnimatorStateInfo likewise ignores its layer index.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            clips.TryGetValue(stateName, out Clip clip);
            stateTime = clip != null ? clip.length * normalizedTime : 0f;
            eventSent = false;
        }

        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            foreach (string n in clips.Keys)
                if (StringToHash(n) == stateNameHash) { Play(n, layer, normalizedTime); return; }
            Play(state ?? "", layer, normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { stateName = state };
        }

        internal void Tick()
        {
            if (!isActiveAndEnabled || state == null) return;
            stateTime += Time.deltaTime * speed;
            if (!eventSent && clips.TryGetValue(state, out Clip clip) && stateTime >= clip.length)
            {
                eventSent = true;
                if (!string.IsNullOrEmpty(clip.endEvent)) SendMessage(clip.endEvent, null, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
    }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxGradient startColor { get { return system.startColor; } set { system.startColor = value; } }
        }

        [SerializeField] MinMaxGradient startColor = new MinMaxGradient(Color.white);

        public MainModule main { get { return new MainModule { system = this }; } }
    }

    public class Renderer : Component
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; set; }
        public Texture2D texture { get; set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        /// <summary>
        /// The pivot is dropped here, while Unity's Sprite keeps it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
    }
}
