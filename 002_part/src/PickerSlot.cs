using UnityEngine;

/// <summary>
/// The place a picker rests on while it is not dragged.
/// </summary>
public class PickerSlot : MonoBehaviour
{
    Animator animator;

    public Vector2 WorldPosition
    {
        get { return transform.position; }
    }

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void Show()
    {
        if (animator != null)
        {
            animator.Play("ShowSlot");
        }
        else
        {
            gameObject.SetActive(true);
        }
    }
}
