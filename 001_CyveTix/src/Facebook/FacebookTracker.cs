/*
 * An empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;

namespace CyveTix.Facebook
{
    public class FacebookTracker : MonoBehaviour
    {
    }
}
