/*
 * Drives a full match through the scene flow. Match.Start loads the menu with a prepared match and
 * settings, dismisses the info dialog and waits until FillGameManager reports Play. Tests then
 * overwrite picker contents with Match.Deal, drop pieces on cells through GameScenes and read the
 * board back with Match.Colour. The checks cover tiles, scores, refills, rotation, the
 * out-of-moves and time-up endings, and pausing. Every test begins with Start, which resets the
 * host, and the classes share the "Engine" collection so they never run in parallel.
 */
using System;
using CyveTix.Game.UI;
using CyveTix.Game.Utility;
using UnityEngine;
using Xunit;

// A match through FillGameManager and the pickers, in the game scene the start builds.
namespace MatchTests;

static class Match
{
    /// <summary>
    /// Launches a match from the menu, how-to-play already watched, presses the info dialog's
    /// button and waits for Play.
    /// </summary>
    public static FillGameManager Start(string size = "8", string timer = "60")
    {
        // Start resets the host itself and points persistentDataPath at a fresh temporary folder,
        // so data saved by one match cannot reach the next.
        EngineHost.Reset();
        Application.persistentDataPath = Host.TempDir();
        GameSettings.HowToPlayWatched();
        GameScenes.Register();
        SkillzSDK.Match match = new SkillzSDK.Match { Name = "Test" };
        // Board size and timer are passed as string match parameters; the defaults give an 8-wide
        // board and a timer value of 60.
        match.GameParams["board_size"] = size;
        match.GameParams["match_timer"] = timer;
        SkillzCrossPlatform.SetNextMatch(match, 7);
        UnityEngine.SceneManagement.SceneManager.LoadScene("menuScene");
        // Both waits are bounded by the limit passed to RunUntil, so a scene that never gets ready
        // fails here rather than in a later assertion.
        Assert.True(GameScenes.RunUntil(() => UISimpleDialogGroup.Instance != null && UISimpleDialogGroup.Instance.IsActiveDialog("info"), 10));
        GameScenes.Press(GameScenes.InfoButton);
        Assert.True(GameScenes.RunUntil(() => FillGameManager.Instance.GameState == GameState.Play, 2));
        return FillGameManager.Instance;
    }

    /// <summary>Gives picker p the pawn types (-1 empty) and shows them.</summary>
    public static Picker Deal(int p, params int[] types)
    {
        Picker picker = FillGameManager.Instance.pickers[p];
        // types needs at least four entries, one per pawn slot, and -1 leaves a slot empty. The
        // sprite shape is rebuilt afterwards so the display matches the new types.
        for (int i = 0; i < 4; i++)
            picker.pawns[i].Type = types[i];
        picker.BuildSpriteShape();
        return picker;
    }

    /// <summary>The colour on board cell (x, y), or -1.</summary>
    public static int Colour(int x, int y)
    {
        FillGameManager game = FillGameManager.Instance;
        // Colour c lives in tile layer c + 1. The lowest colour with a tile on the cell wins, and
        // -1 means no layer holds one.
        for (int c = 0; c < game.ColorCount; c++)
            if (game.GetTile(c + 1, GameScenes.Cell(x, y)) != null)
                return c;
        return -1;
    }

    /// <summary>
    /// Truncates the game clock to whole seconds.
    /// </summary>
    public static int Seconds { get { return (int)GameTimeUtility.Time.TotalSeconds; } }
}

[Collection("Engine")]
public class PlacementTests
{
    [Fact]
    public void ADroppedPieceSetsItsTilesAndEachColourScoresItsGroups()
    {
        FillGameManager game = Match.Start();
        Assert.Equal(8 * 960 / 540f, Camera.main.orthographicSize, 3);   // the board spans its 540 of 1080 canvas width
        // Pawns 0, 1, 2 sit at (0,0), (1,0), (0,1) from the anchor.
        Picker picker = Match.Deal(0, 0, 0, 0, -1);
        // The three colour-0 pawns land on (0,0), (1,0) and (0,1); (1,1) stays empty because pawn
        // 3 is -1.
        GameScenes.Place(picker, GameScenes.Cell(0, 0));

        Assert.Equal(new[] { 0, 0, 0, -1 }, new[] { Match.Colour(0, 0), Match.Colour(1, 0), Match.Colour(0, 1), Match.Colour(1, 1) });
        Assert.False(picker.HasTiles());
        // An emptied picker returns to its own slot.
        Assert.Equal(game.pickerSlots[0].WorldPosition, picker.WorldPosition);
        Assert.Equal(60, GameScoreUtility.Score);                  // one group of 3: 10 + 20 + 30

        // A colour-0 tile joins the group (4: 100), a colour-1 tile starts its own (10).
        GameScenes.Place(Match.Deal(1, 0, -1, 1, -1), GameScenes.Cell(2, 0));
        // Colour 0 goes from 60 to 100 and colour 1 from 0 to 10, so the second drop shows +50,
        // which is 40 plus 10.
        Assert.Equal(100, GameScoreUtility.GetGameScore("s0").Score);
        Assert.Equal(10, GameScoreUtility.GetGameScore("s1").Score);
        Assert.Equal(110, GameScoreUtility.Score);
        ShowPoint[] points = game.pointArea.GetComponentsInChildren<ShowPoint>();
        Assert.Equal(new[] { "+60", "+50" }, Array.ConvertAll(points, p => p.pointText.text));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ThePickersRefillWhenAllThreeAreEmpty()
    {
        FillGameManager game = Match.Start();
        Match.Deal(0, -1, -1, -1, -1);
        Match.Deal(1, -1, -1, -1, -1);
        // Pickers 0 and 1 are already empty, so emptying picker 2 triggers the refill, and every
        // picker ends back at its slot.
        GameScenes.Place(Match.Deal(2, 2, -1, -1, -1), GameScenes.Cell(4, 4));

        Assert.Equal(2, Match.Colour(4, 4));
        Assert.All(game.pickers, p => Assert.True(p.HasTiles()));
        for (int i = 0; i < 3; i++)
            Assert.Equal(game.pickerSlots[i].WorldPosition, game.pickers[i].WorldPosition);
    }

    [Fact]
    public void APieceThatDoesNotFitGoesBackToItsSlot()
    {
        FillGameManager game = Match.Start();
        GameScenes.Place(Match.Deal(0, 0, 0, -1, -1), GameScenes.Cell(0, 0));
        Picker picker = Match.Deal(1, 3, 3, -1, -1);

        GameScenes.Place(picker, GameScenes.Cell(1, 0));           // onto a tile
        Assert.Equal(0, Match.Colour(1, 0));
        // Cell (2,0), where the second pawn would land, stays empty, so a blocked drop places none
        // of the piece.
        Assert.Equal(-1, Match.Colour(2, 0));
        GameScenes.Place(picker, GameScenes.Cell(7, 3));           // its second pawn off the board
        Assert.Equal(-1, Match.Colour(7, 3));

        // After both failed drops the piece keeps its pawns, returns to slot 1 and is no longer
        // selected. The score is still the 30 from the first two-tile group (10 + 20).
        Assert.Equal(3, picker.pawns[1].Type);
        Assert.Equal(game.pickerSlots[1].WorldPosition, picker.WorldPosition);
        Assert.Null(Picker.Selected);
        Assert.Equal(30, GameScoreUtility.Score);
    }

    [Fact]
    public void RotateTurnsThePieceAQuarterOnlyWhileRotationIsOn()
    {
        FillGameManager game = Match.Start();
        Picker picker = Match.Deal(0, 0, -1, 1, -1);                // colour 0 under colour 1

        // One press turns the piece, so the colours land on (0,1) and (1,1) instead of (0,0) and
        // (0,1).
        GameScenes.Press(GameScenes.RotateButtons[0]);
        GameScenes.Place(picker, GameScenes.Cell(0, 0));
        Assert.Equal(new[] { 0, 1 }, new[] { Match.Colour(0, 1), Match.Colour(1, 1) });

        // With rotation off, the press changes nothing and the piece lands as dealt, at (4,4) and
        // (4,5).
        game.AllowRotation = false;
        picker = Match.Deal(1, 2, -1, 3, -1);
        GameScenes.Press(GameScenes.RotateButtons[1]);
        GameScenes.Place(picker, GameScenes.Cell(4, 4));
        Assert.Equal(new[] { 2, 3 }, new[] { Match.Colour(4, 4), Match.Colour(4, 5) });
    }

    [Fact]
    public void WhenNoPieceFitsOutOfMovesShowsAndTheMatchEnds()
    {
        FillGameManager game = Match.Start("5");
        // Fills every cell except (0,0) with alternating layers 1 and 2, leaving the board a
        // single hole.
        for (int x = 0; x < 5; x++)
            for (int y = 0; y < 5; y++)
                if (x + y > 0)
                    game.SetTile(1 + (x + y) % 2, GameScenes.Cell(x, y));
        // The two-pawn pieces in pickers 0 and 2 cannot fit once the single tile from picker 1
        // fills the hole.
        Match.Deal(0, 4, 4, -1, -1);
        Match.Deal(2, 4, -1, -1, 4);
        GameScenes.Place(Match.Deal(1, 3, -1, -1, -1), GameScenes.Cell(0, 0));

        // After 1.6 s the notice is shown but the match has not ended yet; it ends within 2 more
        // and opens the result dialog.
        GameScenes.Run(1.6f);
        Assert.Equal("Out Of Moves", game.notifyPanel.Text);
        Assert.NotEqual(GameState.GameEnded, game.GameState);
        Assert.True(GameScenes.RunUntil(() => game.GameState == GameState.GameEnded, 2));
        Assert.True(UISimpleDialogGroup.Instance.IsActiveDialog("result"));
        Assert.Empty(EngineHost.Exceptions);

        // Without its clips the panel hides at the second Close, and hiding takes the total row too.
        ResultPanel result = GameScenes.Result;
        // Waits for the total row to appear, then removes the animator so Close runs without its
        // clips.
        Assert.True(GameScenes.RunUntil(() => result.finalResultTransform.childCount == 1, 5));
        UnityEngine.Object.Destroy(result.GetComponent<Animator>());
        GameScenes.Run(0.1f);
        result.Close();
        GameScenes.Run(0.1f);
        Assert.False(result.IsActive);
        Assert.Equal(0, result.finalResultTransform.childCount);
    }

    [Fact]
    public void APieceThatFitsOnlyTurnedIsStillAMove()
    {
        FillGameManager game = Match.Start("5");
        // The same board as above, but with (2,2) and (2,3) left free, forming a vertical pair.
        for (int x = 0; x < 5; x++)
            for (int y = 0; y < 5; y++)
                if (x + y > 0 && !(x == 2 && (y == 2 || y == 3)))
                    game.SetTile(1 + (x + y) % 2, GameScenes.Cell(x, y));
        Match.Deal(0, 4, 4, -1, -1);                                // a row of two; only a column is free
        Match.Deal(2, 4, -1, -1, 4);
        GameScenes.Place(Match.Deal(1, 3, -1, -1, -1), GameScenes.Cell(0, 0));

        // After 3.5 s the match is still in Play, because the turned fit counts as a move.
        GameScenes.Run(3.5f);
        Assert.Equal(GameState.Play, game.GameState);
        Assert.NotEqual("Out Of Moves", game.notifyPanel.Text);
    }
}

[Collection("Engine")]
public class ClockTests
{
    [Fact]
    public void PauseFreezesTheClockAndResumeOrEscapeRestartsIt()
    {
        FillGameManager game = Match.Start();
        for (int i = 0; i < 2; i++)
        {
            GameScenes.Press(GameScenes.PauseButton);
            // One frame lets the pause take effect before the clock is read.
            EngineHost.Frame(1f / 60);
            double frozen = GameTimeUtility.Time.TotalSeconds;
            GameScenes.Run(3);
            Assert.Equal(GameState.Paused, game.GameState);
            Assert.Equal(frozen, GameTimeUtility.Time.TotalSeconds);

            // The first round resumes with the button and the second with Escape.
            if (i == 0)
                GameScenes.Press(GameScenes.ResumeButton);
            else
                EngineHost.PressKey(KeyCode.Escape);
            Assert.True(GameScenes.RunUntil(() => game.GameState == GameState.Play, 1));
            GameScenes.Run(1);
            // The clock counts down, so after one second of play it sits about one second below
            // the frozen value.
            Assert.InRange(frozen - GameTimeUtility.Time.TotalSeconds, 0.9, 1.1);
        }
    }

    [Fact]
    public void WhenTimeRunsOutWhileAPieceIsHeldTheMatchWaitsForTheDrop()
    {
        FillGameManager game = Match.Start();
        // Replaces the clock with a 0.5 s countdown that stops at zero.
        GameTimeUtility.Init(TimeSpan.FromSeconds(0.5), TimeSpan.Zero, GameTimeUtility.TimeState.DecreaseToLimit);
        Picker picker = Match.Deal(0, 1, -1, -1, -1);
        // Drag holds the piece over (3,3) without releasing it.
        GameScenes.Drag(picker, GameScenes.Cell(3, 3));

        GameScenes.Run(5);
        Assert.Equal(GameState.WaitEndTime, game.GameState);
        Assert.Equal("TIME'S UP", game.notifyPanel.Text);
        Assert.Equal("You can place a picked piece", game.notifyPanel.More);

        // Releasing still places the tile. The match then ends between 0.9 s and 1.2 s after the
        // drop, with the single tile scoring 10.
        GameScenes.Release(picker);
        Assert.Equal(1, Match.Colour(3, 3));
        GameScenes.Run(0.9f);
        Assert.Equal(GameState.WaitEndTime, game.GameState);
        Assert.True(GameScenes.RunUntil(() => game.GameState == GameState.GameEnded, 0.3f));
        Assert.Equal(10, GameScoreUtility.Score);
    }
}
