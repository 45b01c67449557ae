/*
 * Copies the reference resolution computed by the assigned UISafeArea into this canvas's scaler
 * once that component reports it is initialized. Later recalculations there are not followed. The
 * safeArea field must be set before the wait starts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    public class UISafeAreaConnect : MonoBehaviour
    {
        public UISafeArea safeArea;
        private CanvasScaler canvasScaler;

        void Awake()
        {
            canvasScaler = GetComponent<CanvasScaler>();
            StartCoroutine(WaitSafeArea());
        }

        IEnumerator WaitSafeArea()
        {
            yield return new WaitUntil(() => safeArea.Initialized);
            canvasScaler.referenceResolution = safeArea.ReferenceResolution;
        }

    }
}
