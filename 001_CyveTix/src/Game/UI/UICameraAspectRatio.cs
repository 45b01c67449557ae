/*
 * Restricts the main camera to a vertical viewport strip from minX to maxX and fixes its aspect to
 * that strip's shape, reading the screen size once in Awake.
 */
using UnityEngine;

namespace CyveTix.Game.UI
{
    public class UICameraAspectRatio : MonoBehaviour {

        public float minX;
        public float maxX;

        public float aspect;
        // Use this for initialization
        void Awake ()
        {
            SetupCamera();
        }

        void SetupCamera()
        {
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;
            float ar = screenWidth / screenHeight;


            Debug.Log("Aspect Ratio: " + ar);
            // Strip width times screen ratio: at 1920x1080 the ratio is about 1.778, so minX 0.25
            // and maxX 0.75 give 0.5 × 1.778 ≈ 0.889.
            float newAspect = (maxX - minX) * ar;

            aspect = newAspect;
            Camera.main.rect = new Rect(new Vector2(minX, 0), new Vector2(maxX - minX, 1));
            Camera.main.aspect = newAspect;        
        }

        void Update ()
        {
            // Reapplied every frame, so any other change to the camera aspect is overwritten.
            Camera.main.aspect = aspect;
        }
    }
}
