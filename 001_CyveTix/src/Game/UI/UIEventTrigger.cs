/*
 * Serializable record pairing an event type, a button index and a key code with a UnityEvent to
 * invoke.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CyveTix.Game.UI
{
    [System.Serializable]
    public class UIEventTrigger
    {
        public UIEventType type;
        public int button;
        public KeyCode keyCode;
        public UnityEvent unityEvent;
    }
}
