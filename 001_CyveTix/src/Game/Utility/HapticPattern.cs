/*
 * Scene component that exposes itself as Instance on Awake and plays a vibration pattern once,
 * with repeat -1, through HapticFeedback.
 */
using UnityEngine;

namespace CyveTix.Game.Utility
{
    public class HapticPattern : MonoBehaviour
    {
        public static HapticPattern Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        public void Vibrate(long[] pattern)
        {
            HapticFeedback.Instance.vibrate(pattern, -1);
        }
    }
}
