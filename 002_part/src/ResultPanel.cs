/*
 * Shows the end-of-match results dialog. Show parses the counts and scores, which arrive as
 * strings, places the time-bonus marker and sets the record label. A repeating invoke then adds
 * one coloured row every half second and finishes with a total row. After the total appears, an
 * eight-second countdown closes the dialog. Calling Close earlier fills in all remaining rows at
 * once. OnDisable destroys the rows so the next Show starts empty.
 */
using System.Collections.Generic;
using TMPro;
using CyveTix.Audio;
using CyveTix.Game.Utility;
using CyveTix.Game.UI;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
public class ResultPanel : UISimpleDialog
{
    public ColorResult colorResultPrefab;
    public Transform resultTransform;
    public ColorResult finalResultPrefab;
    public Transform finalResultTransform;

    public RectTransform TimeTransform;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI recordText;
    public Image showRecord;
    public TextMeshProUGUI recordHeadText;
    public Image imageProgress;

    /// <summary>
    /// Holds every row it creates, the total row included, so that OnDisable can destroy them all.
    /// </summary>
    List<ColorResult> results=new List<ColorResult>();
    List<int> resultValues=new List<int>();

    int recordScore;
    int score;
    int bonus;
    int count;
    /// <summary>
    /// Goes from 0 to count over the colour rows. It equals count while the total is next and
    /// becomes count+1 once the total is shown.
    /// </summary>
    int index = 0;


    bool timing = true;
    float timer = 1;

    protected override void UpdateDialog()
    {
        if (timing)
        {
            // Subtracting deltaTime/8 empties the progress bar from 1 to 0 in about eight seconds.
            timer = Mathf.Clamp01(timer - Time.deltaTime / 8);
            imageProgress.fillAmount = timer;
            if (timer <= 0)
            {
                Close();
                timing = false;
            }
        }
    }

    /// <summary>
    /// Destroying the color and total rows lets the next Show start with an empty list.
    /// </summary>
    private void OnDisable()
    {
        foreach (ColorResult r in results)
            Destroy(r.gameObject);

        results.Clear();
        resultValues.Clear();
    }

    public override void Show(Dictionary<string, object> data,UnityAction action)
    {
        base.Show(data, action);
        timing = false;
        timer = 1;

        // Each value must be a numeric string. A missing key throws, and so does a value that is
        // not a string or not a number.
        count = int.Parse(data["count"] as string);
        index = 0;
        for (int i = 0; i < count; i++)
        {
            resultValues.Add(int.Parse(data["s" + i] as string));
        }
        score = int.Parse(data["score"] as string);
        bonus = int.Parse(data["bonus"] as string);

        int time = GameSettings.MatchTime;

        // Example: a bonus of 90 in a 180-second match gives f = 0.5, so the marker's x becomes
        // -131. Vector2.Lerp clamps f to the range 0..1.
        float f = (float) bonus / (float) time;
        float y = TimeTransform.anchoredPosition.y;
        TimeTransform.anchoredPosition = Vector2.Lerp(new Vector2(-262, y), new Vector2(0, y), f);
        timeText.text = bonus.ToString();

        int record = int.Parse(data["record"] as string);
        recordText.text = record.ToString("n0", new CultureInfo("en-US"));

        // Any type other than "", "all" or "today" leaves the record badge and heading as they
        // were.
        string t = data["type"] as string;
        if (t == "")
        {
            ShowAllTimeBest(false);
        }
        if (t == "all")
        {
            ShowAllTimeBest(true);
        }
        if (t == "today")
        {
            ShowTodayBest();
        }

        // The first row appears after one second, and a new one every 0.5 seconds after that.
        InvokeRepeating("InvokedResult", 1, 0.5f);

        AudioManager.PlaySound("dialog");

        ShowAnimation("ShowPausePanel");
    }

    void InvokedResult()
    {
        // This sound plays only for colour rows. The total row plays its own sound.
        if (index < count)
            AudioManager.PlaySound("resultItem");
        ShowResult();
    }

    void ShowResult()
    {
        if (index < count)
        {
            ColorResult r = Instantiate(colorResultPrefab, resultTransform);
            results.Add(r);

            // Row i takes palette colour i, so the palette needs at least count colours.
            r.Color = FillGameManager.Instance.palette.GetColor(index);
            r.Value=resultValues[index].ToString("n0", new CultureInfo("en-US"));
            index++;

            HapticFeedback.Instance.vibrate(HapticFeedbackType.LIGHT, HapticFeedbackLevel.GameMax);
        }
        else
        {
            AudioManager.PlaySound("result");

            ColorResult r = Instantiate(finalResultPrefab, finalResultTransform);
            results.Add(r);
            r.Value=(bonus + score).ToString("n0", new CultureInfo("en-US"));

            // The reveal stops here, and the countdown in UpdateDialog begins.
            CancelInvoke("InvokedResult");

            HapticFeedback.Instance.vibrate(HapticFeedbackType.MEDIUM, HapticFeedbackLevel.GameMax);

            index++;
            timing = true;
        }
    }

    void ShowTodayBest()
    {
        showRecord.gameObject.SetActive(true);
        recordHeadText.text = "TODAY BEST";
    }

    void ShowAllTimeBest(bool active)
    {
        showRecord.gameObject.SetActive(active);
        recordHeadText.text = "ALL-TIME BEST";
    }

    /// <summary>
    /// During the reveal, this call shows the remaining rows and the total but does not hide the
    /// dialog. Example: with count 5 and index 2, rows 2, 3 and 4 and then the total are added,
    /// leaving index at 6. The next Close, or the countdown reaching zero, hides the dialog.
    /// </summary>
    public override void Close()
    {
        if (index < count)
        {
            while (index <= count) {
                    ShowResult();
            }
        }
        else
        {
            AudioManager.PlaySound("button");
            AudioManager.PlaySound("dialog");
            HideAnimation("HidePausePanel");
        }
    }

    
}
