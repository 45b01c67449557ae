/*
 * Shows a pulsing hint that scales up while fading and then repeats. It stays hidden when the
 * "OptionsWatched" preference is 1, and it hides itself once the static closeShow is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class ShowOptions : MonoBehaviour
{
    public RectTransform rt;
    public Image pic;
    Color c;
    float size;

    public static bool closeShow;

    private void Awake()
    {       
        if (PlayerPrefs.GetInt("OptionsWatched") == 1)
        {
            gameObject.SetActive(false);
        } 

        c = pic.color;
    }

    private void Update()
    {
        if (closeShow)
            gameObject.SetActive(false);

        // size starts at 0, so the first pulse grows from 0. After that it loops from 1 to 2, with
        // alpha going from 1 to 0.
        size += Time.deltaTime;
        if (size > 2)
            size = 1;

        c.a = (2 - size);
        rt.transform.localScale = new Vector3(size, size, 0);
        pic.color = c;

    }

}
