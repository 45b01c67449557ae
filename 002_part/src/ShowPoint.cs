/*
 * Sets the text of a floating point label and lets it destroy itself.
 */
using TMPro;
using UnityEngine;

public class ShowPoint : MonoBehaviour
{
    public TextMeshProUGUI pointText;
    public void SetText(string t)
    {
        pointText.text=t;
    }

    public void DeletePoint()
    {
        Destroy(gameObject); 
    }
}
