/*
 * Base for callback-driven UI steps; unless overridden, neither method calls the action.
 */
using UnityEngine;
using UnityEngine.Events;

namespace CyveTix.Game.UI
{
    public class UIElement : MonoBehaviour {

        public virtual void Initialize(UnityAction action) { }
        public virtual void Execute(UnityAction action) { }
    }
}
