/*
 * Wraps a fixed array of TextMeshPro labels so callers can read and write each label's text and
 * colour by index. Out-of-range indices are ignored on set and return an empty string or white on
 * get. Active shows or hides the whole object.
 */
using TMPro;
using UnityEngine;

public class UITextList : MonoBehaviour
{
    public TextMeshProUGUI[] textMeshes;

    public bool Active { 
        get { return this.gameObject.activeSelf; }
        set { this.gameObject.SetActive(value); }
    }

    public void SetText(int index, string value)
    {
        if (index >= 0 && index < textMeshes.Length)
        {
            textMeshes[index].text = value;
        }
    }
    public string GetText(int index)
    {
        if (index < 0 || index >= textMeshes.Length)
            return "";
        return textMeshes[index].text;
    }
    public void SetColor(int index, Color color)
    {
        if (index >= 0 && index < textMeshes.Length)
        {
            textMeshes[index].color = color;
        }
    }
    public Color GetColor(int index)
    {
        if (index < 0 || index >= textMeshes.Length)
            return Color.white;
        return textMeshes[index].color;
    }

}
