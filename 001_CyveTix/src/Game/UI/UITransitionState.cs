using CyveTix.Game.UI;
using RSG;
using UnityEngine;

namespace CyveTix.Game.UI
{
    /** Event for scene showing / hiding */
    public delegate void SceneTransitionStateChanged( UIScene scene, UITransitionState state );

    /** Event for orientation changed on the device */ 
    public delegate void OnOrientationChanged( ScreenOrientation orientation );

    /**
     *  State of a transition for UIScene
     */
    public enum UITransitionState
    {
        /// <summary>
        /// None is 0, so an unassigned field or default(UITransitionState) reads as None.
        /// </summary>
        None,        /**< No state, transition not involked (Circular state )*/
        FadeIn,      /**< The scene is currently fading in*/
        Opaque,      /**< The scene is fully visible, input should be possible*/
        FadeOut,     /**< The scene is currently fading out*/
        Transparent, /**< The scene is not visible and input is not possible*/
        /// <summary>
        /// Changed is not part of the fade sequence above.
        /// </summary>
        Changed,     /**< The scene state was changed*/
    }
}
