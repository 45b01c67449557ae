using UnityEngine;
using UnityEngine.UI;

using TMPro;


public class GameNotify : MonoBehaviour
{
    public TextMeshProUGUI textNotify;
    public TextMeshProUGUI textNotifyMore;
    public GameObject moreText;

    public string Text
    {
        set { textNotify.text = value; }
        get { return textNotify.text; }
    }

    public string More
    {
        set { textNotifyMore.text=value; }
        get { return textNotifyMore.text;  }
    }

    public Color Color
    {
        set { textNotify.color = value; }
        get { return textNotify.color; }
    }

    Animator animator;

    /// <summary>
    /// Needs an Animator on the same object.
    /// </summary>
    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// The extra line is hidden when more is empty. Each Show schedules Hide 3 s later, in place of
    /// one an earlier Show scheduled.
    /// </summary>
    public void Show(string msg,string more="")
    {
        this.Text = msg;
        this.More = more;
        moreText.SetActive(more != "");

        animator.Play("ShowNotify" ,0);

        CancelInvoke("Hide");
        Invoke("Hide", 3.0f);
    }

    public void Hide()
    {
        animator.Play("HideNotify", 0);
    }
}
