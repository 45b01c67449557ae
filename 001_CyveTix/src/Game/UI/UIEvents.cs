using UnityEngine;

namespace CyveTix.Game.UI
{
    /** All events from Event */ 
    public enum UIEventType
    {
        /// <summary>
        /// Values are taken from EventType, so Event.type casts to this enum directly. Lowercase
        /// aliases share the same integers, so ToString may return either name.
        /// </summary>
        MouseDown = (int)EventType.MouseDown,    /**< Mouse down*/
        mouseDown = MouseDown,      /**< Mouse down*/
        MouseUp = (int)EventType.MouseUp,      /**< Mouse up (mouse up)*/
        mouseUp = MouseUp,          /**< Mouse up (mouse up)*/
        MouseMove = (int)EventType.MouseMove,    /**< Mouse move (Warning: Will only be sent to views with needsMouseMove set to true).*/
        mouseMove = MouseMove,      /**< Mouse move (Warning: Will only be sent to views with needsMouseMove set to true).*/
        MouseDrag = (int)EventType.MouseDrag,    /**< Mouse drag.*/
        mouseDrag = MouseDrag,      /**< Mouse drag.*/
        KeyDown = (int)EventType.KeyDown,        /**< Key pressed.*/
        keyDown = KeyDown,          /**< Key pressed.*/
        KeyUp = (int)EventType.KeyUp,            /**< Key released.*/
        keyUp = KeyUp,               /**< Key released.*/
    };

    /**
     * Broadcastable event */ 
    public interface UIEventListener
    {
        void OnEvent( Event @event );
    }
}
