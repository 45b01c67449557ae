/*
 * Defines the kinds of haptic feedback and a flags set of contexts in which vibration is enabled.
 */
using UnityEngine;

namespace CyveTix.Game.Utility
{
    /** Type of vibrate feedback */ 
    public enum HapticFeedbackType
    {
        LIGHT,
        MEDIUM,
        HEAVY,
        FAIL
    };

    /**
     * Vibration level */ 
    [System.Flags]
    public enum HapticFeedbackLevel
    {
        None    = 0,
        Menu    = 1 << 0,
        GameMin = 1 << 1,
        GameMax = 1 << 2,
        /// <summary>
        /// Combined masks: GameAll is 6 and All is 7.
        /// </summary>
        GameAll = GameMin | GameMax,
        All     = Menu | GameAll,
    }
}
