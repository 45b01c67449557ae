using CyveTix.Game.UI;
using RSG;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    /** Handles safe area changes */
    public delegate void AreaChangedEvent( Rect area );

    /**
     * Anything that is a child of the canvas safe area and needs updaing when the transform changes */ 
    public interface UICanvasSafeAreaChild
    {
        /// <summary>
        /// Matches the AreaChangedEvent signature, so it can be subscribed as a handler directly.
        /// </summary>
        void UpdateTransform(Rect area);
    }

    /** 
     * Anything that needs updating when rect transform changes
     */ 
    public interface IRectTransformUpdate
    {
        void UpdateTransform();
    }
}
