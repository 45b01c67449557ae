using UnityEngine;

namespace CyveTix.Game.UI
{
    public class UIElementRotation : MonoBehaviour {

        private RectTransform rt;
        public float RotateSpeed;
        
    	// Use this for initialization
    	void Awake () {
            rt = GetComponent<RectTransform>();
    	}
    	
    	// Update is called once per frame
    	void Update () {
            if (rt != null)
            {
                // Degrees per second about Z, independent of frame rate. A negative speed spins
                // the other way.
                rt.Rotate(0f, 0f, RotateSpeed * Time.deltaTime);
            }
    	}
    }
}
