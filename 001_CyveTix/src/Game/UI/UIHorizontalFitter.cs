/*
 * Logs the rect and world corners of View once, at the end of the first frame, then sets
 * Initialized.
 */
using UnityEngine;
using System.Collections;

namespace CyveTix.Game.UI
{
    public class UIHorizontalFitter : MonoBehaviour {

        public RectTransform View;

        public bool Initialized { get; private set; }

        Vector3[] viewCorners = new Vector3[4];
        // Use this for initialization
        void Awake ()
        {
        }

        void Start()
        {
            StartCoroutine(Initialize());
        }

        IEnumerator Initialize()
        {
            // Waiting until the end of the frame lets layout compute View's final rect before it
            // is read.
            yield return new WaitForEndOfFrame();


            Debug.Log("View Size: " + View.rect);


            View.GetWorldCorners(viewCorners);
            for (int i = 0; i < 4; ++i)
            {
                Debug.Log("corners: " + viewCorners[i]);
            }

            // Stays false until the coroutine finishes, so readers must poll it.
            Initialized = true;
        }
    }
}
