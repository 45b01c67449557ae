/*
 * Runs one tournament match through the game scenes. A queued match with board, timer and colour
 * parameters is picked up from the menu scene, the how-to-play pages and the info dialog are
 * pressed through, and one piece is placed for 30 points. The match is then paused and quit, and
 * the test checks the final score it reports and the return to the menu. The same data folder is
 * reused after a reset to show that the help pages appear only on the first run of a version.
 * GameScenes registers the scenes, runs frames until a condition holds or a time limit passes, and
 * presses the named buttons.
 */
using CyveTix.Game.UI;
using CyveTix.Game.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The tournament's round trip: menu, match, final score, menu.
namespace TournamentTests;

[Collection("Engine")]
public class TournamentTests
{
    [Fact]
    public void AMatchLaunchedFromTheMenuReportsItsScoreAndReturnsToTheMenu()
    {
        EngineHost.Reset();
        Application.persistentDataPath = Host.TempDir();
        GameScenes.Register();
        // The game parameters arrive as strings and are expected to be parsed into GameSettings as
        // 6, 90 and 3.
        SkillzSDK.Match match = new SkillzSDK.Match { Name = "Cup", Description = "Final" };
        match.GameParams["board_size"] = "6";
        match.GameParams["match_timer"] = "90";
        match.GameParams["color_count"] = "3";
        // The match is queued before the menu loads, so the menu finds a match in progress.
        SkillzCrossPlatform.SetNextMatch(match, 1);
        SceneManager.LoadScene("menuScene");

        // A first run of this version pages through how-to-play before the info dialog.
        Assert.True(GameScenes.RunUntil(() => UISimpleDialogGroup.Instance != null && UISimpleDialogGroup.Instance.IsActiveDialog("help"), 10));
        Assert.False(UISimpleDialogGroup.Instance.IsActiveDialog("info"));
        // There are three help pages: the button reads NEXT on pages 0 and 1 and CLOSE on page 2.
        for (int page = 0; page < 3; page++)
        {
            Assert.Equal((page, page < 2 ? "NEXT" : "CLOSE"), (GameScenes.Help.horizontal.CurrentPage, GameScenes.Help.buttonText.text));
            GameScenes.Press(GameScenes.HelpButton);
        }
        Assert.True(GameScenes.RunUntil(() => UISimpleDialogGroup.Instance.IsActiveDialog("info"), 2));
        Assert.False(UISimpleDialogGroup.Instance.IsActiveDialog("help"));
        Assert.True(SkillzCrossPlatform.IsMatchInProgress());
        Assert.Equal(("Cup", "Final", 6, 90, 3), (GameSettings.MatchName, GameSettings.MatchDesc, GameSettings.BoardSize, GameSettings.MatchTime, GameSettings.ColorCount));
        Assert.Equal(6, FillGameManager.Instance.Size);

        GameScenes.Press(GameScenes.InfoButton);
        Assert.True(GameScenes.RunUntil(() => FillGameManager.Instance.GameState == GameState.Play, 2));
        Picker picker = FillGameManager.Instance.pickers[0];
        // Two pawns of type 2 and two of -1 give the piece a fixed shape, which scores 30 when
        // placed at cell 0,0.
        for (int i = 0; i < 4; i++)
            picker.pawns[i].Type = i < 2 ? 2 : -1;
        GameScenes.Place(picker, GameScenes.Cell(0, 0));
        Assert.Equal(30, SkillzCrossPlatform.CurrentScore);

        GameScenes.Run(10);
        GameScenes.Press(GameScenes.PauseButton);
        GameScenes.Run(0.1f);
        GameScenes.Press(GameScenes.QuitButton);
        Assert.True(GameScenes.RunUntil(() => UISimpleDialogGroup.Instance.IsActiveDialog("result"), 1));
        Assert.True(GameScenes.RunUntil(() => SkillzCrossPlatform.FinalScore.HasValue, 15));

        Assert.Equal(30 + 79, SkillzCrossPlatform.FinalScore);
        Assert.False(SkillzCrossPlatform.IsMatchInProgress());
        GameScenes.Run(0.1f);
        Assert.Equal("menuScene", SceneManager.GetActiveScene().name);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ConnectMenu>());
        Assert.Empty(EngineHost.Exceptions);

        // The next run of the same version goes straight to the info dialog.
        string dir = Application.persistentDataPath;
        // The engine is reset but the data folder is set back, so what the first run saved is read
        // again.
        EngineHost.Reset();
        Application.persistentDataPath = dir;
        GameScenes.Register();
        SkillzCrossPlatform.SetNextMatch(match, 1);
        SceneManager.LoadScene("menuScene");
        Assert.True(GameScenes.RunUntil(() => UISimpleDialogGroup.Instance != null && UISimpleDialogGroup.Instance.IsActiveDialog("info"), 10));
        Assert.False(GameScenes.Help.IsActive);
    }
}
