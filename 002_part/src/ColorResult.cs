/*
 * Wraps an image tint and the first text-list entry as one color and value pair.
 */
using UnityEngine;

using UnityEngine.UI;

using CyveTix.Game.UI;

public class ColorResult : MonoBehaviour
{
    public Image image;
    public UITextList textLScore;

    public Color Color
    {
        set { image.color = value; }
        get { return image.color; }
    }

    public string Value
    {
        set { textLScore.SetText(0,value);  }
        get { return textLScore.GetText(0);  }
    }
}
