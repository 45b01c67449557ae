using CyveTix.Audio;
using CyveTix.Game.UI;
using CyveTix.Game.Utility;
using UnityEngine.Events;

/// <summary>
/// The pause dialog. It reports 0 when the match resumes and 1 when the player quits; Escape
/// resumes.
/// </summary>
public class PausePanel : UISimpleDialog
{
    public override void Show(UnityAction<int> action)
    {
        base.Show(action);

        AudioManager.PlaySound("dialog");
        ShowAnimation("ShowPausePanel");
    }

    public void Resume()
    {
        Choose(0);
    }

    public void Quit()
    {
        Choose(1);
    }

    public override void Close()
    {
        Resume();
    }

    /// <summary>
    /// The value reaches the callback when the hide clip ends in Hide.
    /// </summary>
    void Choose(int index)
    {
        HapticFeedback.Instance.vibrate(HapticFeedbackType.LIGHT, HapticFeedbackLevel.Menu);

        AudioManager.PlaySound("button");
        AudioManager.PlaySound("dialog");

        action_value = index;

        HideAnimation("HidePausePanel");
    }
}
