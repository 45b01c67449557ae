using UnityEngine;

/// <summary>
/// Has no fields or behaviour of its own.
/// </summary>
public class UITaskList : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
