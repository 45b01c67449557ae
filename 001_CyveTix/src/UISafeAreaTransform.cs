/*
 * Exposes the size and anchored position of this object's RectTransform as read-write properties,
 * plus the world position of a child named Center. Both references are cached in Awake, so the
 * properties must not be used before then.
 */
using UnityEngine;

public class UISafeAreaTransform : MonoBehaviour
{
    RectTransform rt;
    RectTransform center;

    public Vector2 Size
    {
        get { return rt.sizeDelta; }
        set { rt.sizeDelta = value; }
    }

    public float Width
    {
        get { return rt.sizeDelta.x; }
        set { rt.sizeDelta = new Vector2(value, rt.sizeDelta.y); }
    }

    public float Height
    {
        get { return rt.sizeDelta.y; }
        set { rt.sizeDelta = new Vector2(rt.sizeDelta.x, value); }
    }

    public Vector2 Position
    {
        get { return rt.anchoredPosition; }
        set { rt.anchoredPosition = value; }
    }

    public Vector2 Center
    {
        // The cast to Vector2 drops the z component of the world position.
        get { return center.position; }
    }

    void Awake()
    {
        rt = GetComponent<RectTransform>();
        // Find searches direct children only, and the cast yields null if the child is missing or
        // has no RectTransform.
        center = transform.Find("Center") as RectTransform;
    }
}
