/*
 * Handles Skillz match callbacks. When a match is about to begin, it copies the match name,
 * description and numeric game parameters into GameSettings, sends an analytics event for cash or
 * points entry, and loads the game scene. When Skillz exits, it takes the volumes back from Skillz
 * before the menu scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class GameController : SkillzMatchDelegate
{
    /// <summary>
    /// Values are clamped, and missing or non-numeric ones fall back: for board_size, "20" gives
    /// 12, "3" gives 5, and "abc" or no key gives 8.
    /// </summary>
    int GetGameParam(SkillzSDK.Match matchInfo, string key, int defaultValue, int min, int max)
    {
        if (matchInfo.GameParams.ContainsKey(key))
        {
            int value = 0;
            if (int.TryParse(matchInfo.GameParams[key], out value))
                return Mathf.Clamp(value, min, max);
        }
        return defaultValue;
    }

    public void OnMatchWillBegin(SkillzSDK.Match matchInfo)
    {

        GameSettings.MatchName = matchInfo.Name;
        GameSettings.MatchDesc = matchInfo.Description;

        GameSettings.MatchTime = GetGameParam(matchInfo, "match_timer", 180, 60, 600);
        GameSettings.BoardSize = GetGameParam(matchInfo, "board_size", 8, 5, 12);
        GameSettings.ColorCount = GetGameParam(matchInfo, "color_count", 5, 2, 5);
        // Clamping to 0..1 turns any value of 1 or more into true and any value of 0 or less into
        // false.
        GameSettings.AllowRotation = GetGameParam(matchInfo, "rotate_allowed", 1, 0, 1) == 1;

        // No event is sent when IsCash has no value, or when the needed entry amount has no value.
        if (matchInfo.IsCash.HasValue)
        {
            Dictionary<string, object> eventData = new Dictionary<string, object>();
            if (matchInfo.IsCash.Value)
            {
                if (matchInfo.EntryCash.HasValue)
                {
                    eventData.Add("revenue", matchInfo.EntryCash.Value);
                    Analytics.CustomEvent("cash", eventData);
                }
            }
            else if (matchInfo.EntryPoints.HasValue)
            {
                eventData.Add("points", matchInfo.EntryPoints.Value);
                Analytics.CustomEvent("match", eventData);
            }
        }

        SceneManager.LoadScene("gameScene");
    }
    public void OnSkillzWillExit()
    {
        ConnectMenu.OnMoveSkillzToGameVolume();

        SceneManager.LoadScene("menuScene");
    }


}
