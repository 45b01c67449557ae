/*
 * Hides every image in imageList on Awake and implements Unity's pointer-enter handler interface
 * to receive hover events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonSelected : MonoBehaviour, IPointerEnterHandler
{
    public bool SelectOnAwake;
    public Image[] imageList;

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    void Awake()
    {
        foreach (Image img in imageList)
            img.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
