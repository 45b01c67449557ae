using System.Collections.Generic;
using TMPro;
using CyveTix.Audio;
using CyveTix.Game.UI;
using CyveTix.Game.Utility;
using UnityEngine.Events;

/// <summary>
/// Shows the match's board size, colour count, time and rotation before it begins. Closing it
/// begins the match.
/// </summary>
public class InfoPanel : UISimpleDialog
{
    public TextMeshProUGUI sizeText;
    public TextMeshProUGUI countText;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI rotateText;

    /// <summary>
    /// Every value is a string: "size" 8 shows "8x8", "time" 180 shows "3:00", "rotate" True shows
    /// "ON".
    /// </summary>
    public override void Show(Dictionary<string, object> data, UnityAction action)
    {
        base.Show(data, action);

        string size = data["size"] as string;
        sizeText.text = size + "x" + size;

        countText.text = data["count"] as string;

        int time = int.Parse(data["time"] as string);
        timeText.text = (time / 60).ToString("0") + ":" + (time % 60).ToString("00");

        rotateText.text = bool.Parse(data["rotate"] as string) ? "ON" : "OFF";

        AudioManager.PlaySound("dialog");
        ShowAnimation("ShowPausePanel");
    }

    public override void Close()
    {
        HapticFeedback.Instance.vibrate(HapticFeedbackType.LIGHT, HapticFeedbackLevel.Menu);

        AudioManager.PlaySound("button");
        AudioManager.PlaySound("dialog");

        HideAnimation("HidePausePanel");
    }
}
