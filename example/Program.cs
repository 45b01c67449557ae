/*
 * Plays one match with no screen, driven from the command line. Main turns the key=value arguments
 * into the match's game parameters and a seed, builds the scenes through GameScenes and loads the
 * menu. It steps frames until the info dialog shows, walking the help pager first if that appears.
 * It then plays standard input one move a line through Move and prints the board with Print after
 * each accepted move. When input ends, it runs frames until a final score is reported. lastNotice
 * and shownPoints carry state between prints, so each notice and point popup is written once. The
 * exit code is 0 when a score was reported, 1 when the match did not begin or no score came, and 2
 * for a bad argument.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using CyveTix.Game.UI;
using CyveTix.Game.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays one tournament match: arguments key=value give the match (board_size, match_timer,
/// color_count, rotate_allowed, seed); standard input gives the moves, one a line.
/// </summary>
public static class Program
{
    /// <summary>
    /// The last notice text written. PrintNotice writes only when the text differs from this. An
    /// empty notice resets it without output, so the same notice shown again later is written
    /// again.
    /// </summary>
    static string lastNotice = "";
    /// <summary>
    /// Point popups already written. HashSet.Add returns false for one seen before, so a popup
    /// still alive across several prints is listed only once.
    /// </summary>
    static readonly HashSet<ShowPoint> shownPoints = new HashSet<ShowPoint>();

    public static int Main(string[] args)
    {
        // The engine's log goes to stderr, the game's view to stdout.
        EngineHost.LogWriter = Console.Error;

        // Every argument except seed goes into GameParams as text: board_size=8 sets
        // GameParams["board_size"] to "8". A key given twice keeps its last value, and the seed
        // stays 0 when none is given.
        SkillzSDK.Match match = new SkillzSDK.Match { Name = "Example Match", Description = "A match from the command line", IsCash = false, EntryPoints = 10 };
        int seed = 0;
        foreach (string arg in args)
        {
            // A limit of 2 keeps later '=' signs in the value, so "a=b=c" gives key "a" and value
            // "b=c". An argument without '=' gives one part and ends the run with code 2.
            string[] kv = arg.Split('=', 2);
            if (kv.Length != 2)
            {
                Console.WriteLine("usage: key=value ... (board_size, match_timer, color_count, rotate_allowed, seed)");
                return 2;
            }
            if (kv[0] == "seed")
            {
                if (!int.TryParse(kv[1], out seed))
                {
                    Console.WriteLine("seed is not a number: " + kv[1]);
                    return 2;
                }
            }
            else
                match.GameParams[kv[0]] = kv[1];
        }

        // Register has to run before any scene loads, because it ties the scene names to their
        // builders. The match and seed are handed over before the menu scene starts.
        GameScenes.Register();
        SkillzCrossPlatform.SetNextMatch(match, seed);
        SceneManager.LoadScene("menuScene");

        // A first run of this version shows how to play first: its pager is paged to the end.
        if (GameScenes.RunUntil(() => UISimpleDialogGroup.Instance != null && (UISimpleDialogGroup.Instance.IsActiveDialog("help") || UISimpleDialogGroup.Instance.IsActiveDialog("info")), 30)
            && UISimpleDialogGroup.Instance.IsActiveDialog("help"))
        {
            // This branch runs only when, within 30 s, the help dialog is the active one.
            // Otherwise the code goes straight to waiting for info. page starts at -1, so the
            // first check always differs and page 1 is printed.
            HelpPanel help = GameScenes.Help;
            int page = -1;
            GameScenes.RunUntil(() =>
            {
                // Next is pressed once per newly seen page, and frames run between presses while
                // the pager moves. The loop ends when help closes or after 30 s, and that result
                // is not checked.
                if (page != help.horizontal.CurrentPage)
                {
                    page = help.horizontal.CurrentPage;
                    Console.WriteLine("how to play: page " + (page + 1) + " of " + help.horizontal.PageCount);
                    GameScenes.Press(GameScenes.HelpButton);
                }
                return !UISimpleDialogGroup.Instance.IsActiveDialog("help");
            }, 30);
        }
        // The info dialog must be active within 30 s of frames, or the run stops with code 1.
        if (!GameScenes.RunUntil(() => UISimpleDialogGroup.Instance.IsActiveDialog("info"), 30))
        {
            Console.WriteLine("the match did not begin");
            return 1;
        }
        Console.WriteLine("match: " + GameSettings.MatchName + ", board " + GameSettings.BoardSize + "x" + GameSettings.BoardSize
            + ", " + GameSettings.ColorCount + " colours, " + GameSettings.MatchTime + " s, rotation " + (GameSettings.AllowRotation ? "on" : "off"));

        // The Play button runs InfoPanel.Close. The code then waits up to 5 s for the Play state,
        // does not check the outcome, and prints the board either way.
        GameScenes.Press(GameScenes.InfoButton);
        GameScenes.RunUntil(() => FillGameManager.Instance.GameState == GameState.Play, 5);
        Print();

        string line;
        // Blank lines and lines starting with # are skipped before they are echoed. After the
        // match ends, lines are still read and echoed but answered with a notice instead of
        // played.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            if (Ended())
            {
                Console.WriteLine("the match is over");
                continue;
            }
            // The line is never empty here, so words[0] always exists for Move.
            string error = Move(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            if (error != null)
                Console.WriteLine("mistyped: " + error);
            else
                Print();
        }

        // The rest of the match: the clock runs out, the result dialog counts down and closes,
        // and the score goes to the tournament.
        ResultText result = null;
        // Runs for at most MatchTime + 60 seconds. ReadResult is tried each frame until it yields
        // text, and that text is kept even after the dialog closes. The wait ends once FinalScore
        // has a value.
        bool reported = GameScenes.RunUntil(() =>
        {
            PrintNotice();
            if (result == null)
                result = ReadResult();
            return SkillzCrossPlatform.FinalScore.HasValue;
        }, GameSettings.MatchTime + 60);

        // The result is printed whenever it was read, even if no score arrived.
        if (result != null)
            Console.Write(result.text);
        if (!reported)
        {
            Console.WriteLine("no final score was reported");
            return 1;
        }
        Console.WriteLine("final score reported to the tournament: " + SkillzCrossPlatform.FinalScore.Value);

        // The player is back at the menu.
        GameScenes.Run(1);
        return 0;
    }

    /// <summary>
    /// A missing manager counts as ended, since FillGameManager.Instance is null outside the game
    /// scene. A pending NextState of GameEnded also counts, so no move is played in the frame
    /// before the switch.
    /// </summary>
    static bool Ended()
    {
        FillGameManager game = FillGameManager.Instance;
        return game == null || game.GameState == GameState.GameEnded || game.NextState == GameState.GameEnded;
    }

    /// <summary>Plays one move; returns what is wrong with it, or null.</summary>
    static string Move(string[] words)
    {
        // Every accepted move ends with one 1/60 s frame, so the game reacts before Print. A
        // placement that does not fit is not an error here: Picker.OnPointerUp just puts the
        // picker back on its slot.
        FillGameManager game = FillGameManager.Instance;
        int p, x, y;
        float seconds;

        switch (words[0])
        {
            case "place":
                if (words.Length != 4 || !Picker(words[1], out p) || !int.TryParse(words[2], out x) || !int.TryParse(words[3], out y))
                    return "place P X Y (P picker 0-2, X Y cell from the lower left, from 0)";
                // x and y are not range-checked. Cell adds them to the board's lower-left corner,
                // and Picker.CanPlace rejects any pawn that lands outside the bounds.
                GameScenes.Place(game.pickers[p], GameScenes.Cell(x, y));
                EngineHost.Frame(1f / 60);
                return null;
            case "rotate":
                if (words.Length != 2 || !Picker(words[1], out p))
                    return "rotate P (P picker 0-2)";
                // With rotation off, Picker.Rotate returns at once, so the move is accepted but
                // changes nothing.
                GameScenes.Press(GameScenes.RotateButtons[p]);
                EngineHost.Frame(1f / 60);
                return null;
            case "pause":
                if (words.Length != 1)
                    return "pause";
                GameScenes.Press(GameScenes.PauseButton);
                EngineHost.Frame(1f / 60);
                return null;
            case "resume":
            case "quit":
                if (words.Length != 1)
                    return words[0];
                // Both words need the pause dialog to be open. PausePanel passes the choice on
                // only when its hide clip ends, so up to 5 s of frames run until the dialog is
                // gone.
                if (!UISimpleDialogGroup.Instance.IsActiveDialog("pause"))
                    return words[0] + ": the match is not paused";
                GameScenes.Press(words[0] == "resume" ? GameScenes.ResumeButton : GameScenes.QuitButton);
                GameScenes.RunUntil(() => !UISimpleDialogGroup.Instance.IsActiveDialog("pause"), 5);
                EngineHost.Frame(1f / 60);
                return null;
            case "wait":
                // The seconds parse with the invariant culture, so "2.5" works on any machine. A
                // negative value is refused.
                if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                    return "wait S (S seconds)";
                // S·60 frames, rounded: 2.5 runs 150 frames. The loop stops early when the match
                // ends and prints any new notice each frame.
                for (int i = 0; i < Mathf.RoundToInt(seconds * 60) && !Ended(); i++)
                {
                    EngineHost.Frame(1f / 60);
                    PrintNotice();
                }
                return null;
        }
        return "unknown move \"" + words[0] + "\" (place, rotate, pause, resume, quit, wait)";
    }

    /// <summary>
    /// Only 0, 1 and 2 are accepted, matching the three pickers GameScenes builds.
    /// </summary>
    static bool Picker(string word, out int p)
    {
        return int.TryParse(word, out p) && p >= 0 && p < 3;
    }

    /// <summary>The board, the pickers, the score and the time, and what popped up.</summary>
    static void Print()
    {
        FillGameManager game = FillGameManager.Instance;
        StringBuilder sb = new StringBuilder();
        int size = game.Size;

        // Rows are printed from the top down, so y = 0 is the bottom line, the same lower-left
        // origin that Cell uses. Each row is labelled with y padded to two characters, and the
        // footer gives x mod 10.
        for (int y = size - 1; y >= 0; y--)
        {
            sb.Append(y.ToString().PadLeft(2)).Append(' ');
            for (int x = 0; x < size; x++)
                sb.Append(CellChar(GameScenes.Cell(x, y)));
            sb.Append('\n');
        }
        sb.Append("   ");
        for (int x = 0; x < size; x++)
            sb.Append(x % 10);
        sb.Append('\n');

        // Each picker as its 2x2 square, in its current quarter turn.
        for (int row = 1; row >= 0; row--)
        {
            sb.Append(row == 1 ? "pickers " : "        ");
            foreach (Picker picker in game.pickers)
            {
                // Index x + 2y of a pawn's local offset: (0,0)→0, (1,0)→1, (0,1)→2, (1,1)→3.
                // BuildSpriteShape sets those offsets from the current quarter turn, so the
                // drawing follows rotation. Empty pawns leave '.'.
                char[] square = { '.', '.', '.', '.' };
                foreach (Pawn pawn in picker.pawns)
                {
                    if (pawn.Type < 0)
                        continue;
                    Vector3 at = pawn.transform.localPosition;
                    square[Mathf.RoundToInt(at.x) + 2 * Mathf.RoundToInt(at.y)] = (char)('0' + pawn.Type);
                }
                // Row 1, the top, prints squares 2 and 3 first, so the square shows upright.
                sb.Append(square[2 * row]).Append(square[2 * row + 1]).Append("  ");
            }
            sb.Append('\n');
        }

        // The time is the first text of the time list, as the game shows it.
        sb.Append("score ").Append(GameScoreUtility.Score).Append("  time ").Append(game.textLTime.GetText(0));
        foreach (ShowPoint point in game.pointArea.GetComponentsInChildren<ShowPoint>())
            if (shownPoints.Add(point))
                sb.Append("  ").Append(point.pointText.text);
        Console.WriteLine(sb.ToString());
        PrintNotice();
    }

    /// <summary>
    /// Colour c lives on tilemap c + 1, matching Picker's SetTile(Type + 1). The first colour found
    /// wins, and a cell with no colour tile is '.'.
    /// </summary>
    static char CellChar(Vector2Int cell)
    {
        FillGameManager game = FillGameManager.Instance;
        for (int c = 0; c < game.ColorCount; c++)
            if (game.GetTile(c + 1, cell) != null)
                return (char)('0' + c);
        return '.';
    }

    static void PrintNotice()
    {
        FillGameManager game = FillGameManager.Instance;
        if (game == null)
            return;
        // The extra text, when present, follows in parentheses, as in "Text (More)".
        string notice = game.notifyPanel.Text;
        if (game.notifyPanel.More != "")
            notice += " (" + game.notifyPanel.More + ")";
        if (notice != lastNotice)
        {
            lastNotice = notice;
            if (notice != "")
                Console.WriteLine("notice: " + notice);
        }
    }

    /// <summary>
    /// Stays null in Main until the result has been read, so reading stops after the first success.
    /// </summary>
    class ResultText
    {
        public string text;
    }

    /// <summary>The result dialog once its total shows: its rows, bonus, total and record badge.</summary>
    static ResultText ReadResult()
    {
        // Returns null until the panel is active and its total row exists. The text is therefore
        // taken only once the total shows, with colours numbered in the order
        // GetComponentsInChildren returns the rows.
        ResultPanel panel = GameScenes.Result;
        if (panel == null || !panel.IsActive || panel.finalResultTransform.childCount == 0)
            return null;

        StringBuilder sb = new StringBuilder("result:\n");
        int i = 0;
        foreach (ColorResult row in panel.resultTransform.GetComponentsInChildren<ColorResult>())
            sb.Append("  colour ").Append(i++).Append(": ").Append(row.Value).Append('\n');
        sb.Append("  bonus: ").Append(panel.timeText.text).Append('\n');
        sb.Append("  total: ").Append(panel.finalResultTransform.GetComponentInChildren<ColorResult>().Value).Append('\n');
        if (panel.showRecord.gameObject.activeSelf)
            sb.Append("  badge: ").Append(panel.recordHeadText.text).Append(' ').Append(panel.recordText.text).Append('\n');
        else
            sb.Append("  badge: none\n");
        return new ResultText { text = sb.ToString() };
    }
}
