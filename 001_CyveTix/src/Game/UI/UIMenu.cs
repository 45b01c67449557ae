using UnityEngine;

namespace CyveTix.Game.UI
{
    /// <summary>
    /// Attachable component with no behaviour of its own.
    /// </summary>
    public class UIMenu : MonoBehaviour {

    	// Use this for initialization
    	void Start () {
    	
    	}
    	
    	// Update is called once per frame
    	void Update () {
    	
    	}
    }
}
