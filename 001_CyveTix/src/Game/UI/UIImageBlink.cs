/*
 * Blends the Image color from colors[0] to colors[1] along an animation curve, repeating the sweep
 * rounds times at speed sweeps per second, then holds the final color; colors needs at least two
 * entries.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CyveTix.Game.UI
{
    public class UIImageBlink : MonoBehaviour {

        public float speed = 1;
        public int rounds = 1;

        Image image;

        public AnimationCurve animation;
        public Color[] colors;

        private float time = 0;
        private int current = 0;
        // Use this for initialization
        void Start ()
        {
            image = GetComponent<Image>();
    	}
    	
    	// Update is called once per frame
    	void Update ()
        {
            if (current < rounds)
            {            
                time += Time.deltaTime * speed ;

                if (time >= 1)
                {
                    current++;

                    if (current >= rounds)
                    {
                        // Clamping to 1 on the last round leaves the image at the curve's end
                        // value and stops further updates.
                        time = 1;
                    }
                    else
                    {
                        // Keeps only the fraction: 0.9 plus a 0.3 step gives 1.2, which counts one
                        // round and continues at 0.2.
                        while (time >= 1)
                        {
                            time -= 1;
                        }
                    }
                }            

                float t = animation.Evaluate(time);
                image.color = Color.Lerp(colors[0], colors[1], t);
            }
    	}
    }
}
