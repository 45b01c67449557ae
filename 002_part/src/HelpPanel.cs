/*
 * Runs a paged help dialog over a horizontal scroll snap. Show resets the button label to NEXT,
 * plays the dialog sound and the open animation. PageChange keeps the page marker's sibling index
 * on the current page and labels the button CLOSE on the last page. Next scrolls forward while
 * pages remain and closes on the last one. Close gives medium haptic feedback, plays the button
 * and dialog sounds and starts the hide animation.
 */
using CyveTix.Audio;
using CyveTix.Game;
using CyveTix.Game.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class HelpPanel : UISimpleDialog
{
    public TextMeshProUGUI buttonText;

    public UnityEngine.UI.Extensions.HorizontalScrollSnap horizontal;

    public Transform pageMark;

    void Awake()
    {

    }

    void OnEnable()
    {
       
    }

    void OnDisable()
    {
        
    }

    public override void Show (UnityAction action)
    {
        base.Show(action);

        buttonText.text = "NEXT";

        AudioManager.PlaySound("dialog");
        ShowAnimation("ShowPausePanel");
    }

    public void PageChange()
    {
        pageMark.SetSiblingIndex(horizontal.CurrentPage);

        buttonText.text = ((horizontal.CurrentPage + 1) < horizontal.PageCount) ? "NEXT" : "CLOSE";
    }

    public void Next()
    {
        CyveTix.Game.Utility.HapticFeedback.Instance.vibrate(CyveTix.Game.Utility.HapticFeedbackType.LIGHT, CyveTix.Game.Utility.HapticFeedbackLevel.Menu);

        AudioManager.PlaySound("button");

        if(horizontal.CurrentPage + 1 < horizontal.PageCount) {
            horizontal.NextScreen();
        } else {

            Close();

        }
    }

    public override void Close()
    {
        CyveTix.Game.Utility.HapticFeedback.Instance.vibrate(CyveTix.Game.Utility.HapticFeedbackType.MEDIUM, CyveTix.Game.Utility.HapticFeedbackLevel.Menu);

        AudioManager.PlaySound("button");

        AudioManager.PlaySound("dialog");

        HideAnimation("HidePausePanel");
    }

}
