/*
 * Tests the game statistics layer against one in-memory GameStatistics asset that defines sort
 * rules, value types, formats, a group total and calculated ratios. Each test builds a fresh
 * GameData tree with NewGame, whose Init links every value to its definition, its group total and
 * its owners. Reports go through StatisticsValue.Report into five-slot Values arrays, and the
 * To...Value methods format those slots. Save, load and duplicate run on the same trees, and the
 * save file is named after the game Id.
 */
using System;
using System.Globalization;
using System.IO;
using CyveTix.Game.Data;
using UnityEngine;
using Xunit;
using ValueType = CyveTix.Game.Data.ValueType;

// Game statistics: GameData, GameMode and StatisticsValue read their definitions from the
// GameStatistics asset in Resources, and save through JSON.
[Collection("Engine")]
public class DataTests
{
    // GameStatistics keeps the first asset it loads, so every test registers this same one.
    static readonly GameStatistics Asset = MakeAsset();

    static GameStatistics MakeAsset()
    {
        // The asset holds Score ranked high to low with a group total, a time ranked low to high,
        // additive counters, a replace-always double, a percentage of Won over Played, and a
        // division whose second element names an Id the asset lacks.
        GameStatistics asset = ScriptableObject.CreateInstance<GameStatistics>();
        asset.data.Add(new StatisticsData { Id = "Score", Sort = ValueSort.HighToLow });
        asset.data.Add(new StatisticsData { Id = "TotalScore", GroupId = "Score", Sort = ValueSort.Additive });
        asset.data.Add(new StatisticsData { Id = "Time", Sort = ValueSort.LowToHigh, ValueType = ValueType.Time, Format = "m:ss.t" });
        asset.data.Add(new StatisticsData { Id = "Played", Sort = ValueSort.Additive });
        asset.data.Add(new StatisticsData { Id = "Won", Sort = ValueSort.Additive });
        asset.data.Add(new StatisticsData { Id = "Speed", Sort = ValueSort.AlwaysReplace, ValueType = ValueType.Double, Format = "F2" });
        asset.data.Add(new StatisticsData { Id = "WinRate", ValueType = ValueType.Double, Format = "F1", CalculationType = ValueCalculation.Percentage, ElementA = "Won", ElementB = "Played" });
        asset.data.Add(new StatisticsData { Id = "Broken", CalculationType = ValueCalculation.Division, ElementA = "Won", ElementB = "Missing" });
        asset.groups.Add(new StatisticsGroup { Id = "Score" });
        return asset;
    }

    public DataTests()
    {
        // Reset clears resources and objects left by earlier tests, so the shared asset is
        // registered again each time.
        EngineHost.Reset();
        EngineHost.RegisterResource("GameStatistics", Asset);
        // Invariant culture fixes the decimal point, so F1 and F2 give "75.0" and "2.50" on any
        // machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    // Played sits in the system, Won, Speed and the Score total in the game, the rest in each mode.
    static GameData NewGame()
    {
        GameData game = new GameData { Id = "DataTests", System = new GameSystem() };
        game.System.Statistics.Add(new StatisticsValue { Id = "Played" });
        foreach (string id in new[] { "TotalScore", "Won", "Speed" })
            game.Statistics.Add(new StatisticsValue { Id = id });
        foreach (string name in new[] { "Easy", "Hard" })
        {
            GameMode mode = new GameMode { Id = name.ToLower(), Name = name };
            foreach (string id in new[] { "Score", "Time", "WinRate", "Broken" })
                mode.Statistics.Add(new StatisticsValue { Id = id });
            game.Modes.Add(mode);
        }
        // Init links each value to its definition and links TotalScore to the Score values of both
        // modes.
        game.Init();
        return game;
    }

    static string SavePath
    {
        // UnreadableSaveLeavesTheDefaults writes this file directly to feed bad content to
        // LoadStatistics.
        get { return Path.Combine(Application.persistentDataPath, "GameStats_DataTests.json"); }
    }

    [Fact]
    public void ReportsAndFormatsStatistics()
    {
        GameData game = NewGame();
        // A second Init must not add the links again: TotalScore still has only two children
        // below.
        game.Init();
        GameMode easy = game.Modes[0];
        StatisticsValue score = easy.Find("Score");
        score.Report(5.0);
        score.Report(3.0);
        game.Modes[1].Find("Score").Report(7.0);
        // After 5 then 3, the first two slots hold 3, slot 2 keeps the best 5, slot 3 the worst 3,
        // and slot 4 the empty marker 0.
        Assert.Equal(new double[] { 3, 3, 5, 3, 0 }, score.Values);

        StatisticsValue total = game.Find("TotalScore");
        Assert.Same(total, score.Parent);
        Assert.Equal(2, total.Childs.Count);
        // The total adds its children: the values 3 from Easy and 7 from Hard give 10, and their
        // bests 5 and 7 give 12.
        Assert.Equal("10", total.ToValue());
        Assert.Equal("12", total.ToBestValue());

        StatisticsValue time = easy.Find("Time");
        time.Report(TimeSpan.FromSeconds(90));
        time.Report(TimeSpan.FromSeconds(75.25));
        // With low-to-high sorting, 75.25 s is the value and the best, shown as 1:15.2 through
        // m:ss.t, while 90 s shows as the last and the worst.
        Assert.Equal(new[] { "1:15.2", "1:30.0", "1:15.2", "1:30.0" },
            new[] { time.ToValue(), time.ToLastValue(), time.ToBestValue(), time.ToWorstValue() });

        game.Find("Speed").Report(2.5);
        Assert.Equal("2.50", game.Find("Speed").ToValue());

        // A long is compared with the empty marker as a double: 0 is skipped, the best 7 stays.
        StatisticsValue hardScore = game.Modes[1].Find("Score");
        hardScore.Report(0L);
        hardScore.Report(5L);
        // Hard held 7; the 0 matches the marker and is dropped, then 5 replaces the value and the
        // worst while the best 7 stays.
        Assert.Equal(new double[] { 5, 5, 7, 5, 0 }, hardScore.Values);
    }

    [Fact]
    public void CalculatesThroughTheOwners()
    {
        // Won lives in the game and Played in the system, so a mode's calculations have to climb
        // its owners to find them.
        GameData game = NewGame();
        game.Find("Won").Report(3L);
        game.Find("Played").Report(4L);
        GameMode hard = game.Modes[1];

        Assert.Same(game.System, hard.GetOwner().GetOwner());
        // WinRate is Won over Played as a percentage: 3 / 4 gives 75, written as 75.0 by F1.
        Assert.Equal("75.0", hard.Find("WinRate").ToValue());
        // Broken divides by Missing, which nothing holds, so it renders as Err.
        Assert.Equal("Err", hard.Find("Broken").ToValue());
    }

    [Fact]
    public void SavesAndLoadsStatistics()
    {
        GameData game = NewGame();
        game.Find("Won").Report(2L);
        game.Modes[1].Find("Score").Report(9.0);
        game.Modes[1].Find("Time").Report(TimeSpan.FromSeconds(61.5));
        game.SaveStatistics();

        GameData loaded = NewGame();
        // Reversing the modes and blanking their Ids forces loading to match modes by Name, which
        // is how the save keys them.
        loaded.Modes.Reverse();
        foreach (GameMode mode in loaded.Modes)
            mode.Id = "";
        loaded.LoadStatistics();
        // Deleting right after loading keeps the file from reaching other tests.
        loaded.DeleteStatistics();

        Assert.Equal(game.Find("Won").Values, loaded.Find("Won").Values);
        GameMode hard = loaded.GetModeWithName("Hard");
        Assert.Equal(game.Modes[1].Find("Score").Values, hard.Find("Score").Values);
        Assert.Equal(game.Modes[1].Find("Time").Values, hard.Find("Time").Values);
        // TotalScore is not saved; its 9 is summed again from the loaded Hard score.
        Assert.Equal("9", loaded.Find("TotalScore").ToValue());
    }

    [Fact]
    public void DuplicatesWhatTheCommentSays()
    {
        GameData game = NewGame();
        game.Statistics[0].Keys.Add(new CyveTix.Game.Data.KeyValuePair { Key = "icon", Value = "star" });
        game.Find("Won").Report(5L);

        GameData copy = GameData.Duplicate(game);

        Assert.Equal("Game_", copy.Id);                   // no Id, no System
        Assert.Null(copy.System);
        StatisticsValue stat = copy.Statistics[0];        // a value: its Id and key names only
        Assert.Equal(("TotalScore", "icon", null), (stat.Id, stat.Keys[0].Key, stat.Keys[0].Value));
        // Won held 5 in the source, yet the copy starts from five zeros.
        Assert.Equal(new double[5], copy.Statistics[1].Values);
        GameMode mode = copy.Modes[0];                    // a mode: no Id, no Game
        Assert.Equal(("", "Easy"), (mode.Id, mode.Name));
        Assert.Null(mode.Game);
    }

    [Fact]
    public void ValueFormatsAndCalculations()
    {
        StatisticsValue value = new StatisticsValue { Id = "Score" };
        // Integer rounds 2.6 to 3, and a Double with a null format comes out the same.
        Assert.Equal("3", value.ConvertToValue(ValueType.Integer, 2.6, ""));
        Assert.Equal("3", value.ConvertToValue(ValueType.Double, 2.6, null));
        // Time takes seconds: 90 with an empty format gives hh:mm:ss, and "m" turns 3725.5 into 62
        // whole minutes.
        Assert.Equal("00:01:30", value.ConvertToValue(ValueType.Time, 90, ""));
        Assert.Equal("01:02:05.50", value.ConvertToValue(ValueType.Time, 3725.5, "hh:mm:ss.tt"));
        Assert.Equal("62", value.ConvertToValue(ValueType.Time, 3725.5, "m"));

        // Division by zero yields 0, and a percentage of 3 over 2 is held at 100 instead of 150.
        Assert.Equal(0, value.Calculate(ValueCalculation.Division, 1, 0));
        Assert.Equal(100, value.Calculate(ValueCalculation.Percentage, 3, 2));

        // An argument of 5 and an Id absent from the asset both render as Err.
        Assert.Equal("Err", value.ToValue(5));
        Assert.Equal("Err", new StatisticsValue { Id = "Unknown" }.ToValue());
    }

    [Fact]
    public void ReportRulesPerSort()
    {
        // A standalone value still finds its rule by Id: Speed replaces every slot, so 4 then 2
        // leaves 2 throughout.
        StatisticsValue speed = new StatisticsValue { Id = "Speed" };
        speed.Report(4.0);
        speed.Report(2.0);
        Assert.Equal(new double[] { 2, 2, 2, 2, 0 }, speed.Values);

        StatisticsValue won = new StatisticsValue { Id = "Won" };
        won.Report(2.0);
        won.Report(3.0);
        // Won adds: slot 0 sums 2 and 3 to 5, and the other slots hold the last report, 3.
        Assert.Equal(new double[] { 5, 3, 3, 3, 0 }, won.Values);

        // A value equal to the sentinel in slot 4 is ignored; after Reset best and worst start afresh.
        StatisticsValue score = new StatisticsValue { Id = "Score" };
        score.Values[4] = -1;
        // Reset fills every slot with the marker, now -1, so the first report of -1 changes
        // nothing.
        score.Reset();
        score.Report(-1.0);
        Assert.Equal(new double[] { -1, -1, -1, -1, -1 }, score.Values);
        score.Report(4.0);
        score.Report(6.0);
        Assert.Equal(new double[] { 6, 6, 6, 4, -1 }, score.Values);
        score.Reset();
        score.Report(2.0);
        // The second Reset drops the earlier best 6, so 2 becomes both best and worst.
        Assert.Equal(new double[] { 2, 2, 2, 2, -1 }, score.Values);
    }

    [Fact]
    public void UnreadableSaveLeavesTheDefaults()
    {
        // The first load meets text that is not JSON, and the second load finds no file at all;
        // both must leave zeros.
        File.WriteAllText(SavePath, "not json\n");
        GameData game = NewGame();
        game.LoadStatistics();
        File.Delete(SavePath);
        game.LoadStatistics();

        Assert.Equal(new double[5], game.Find("Won").Values);
        Assert.Equal(new double[5], game.Modes[0].Find("Score").Values);
    }

    [Fact]
    public void SaveHoldsOnlyRawStatistics()
    {
        GameData game = NewGame();
        JSON saved = new JSON(game.ToJsonString());

        // Only Won and Speed are written for the game: TotalScore is a group total and Played
        // belongs to the system. Within a mode, the calculated WinRate and Broken are left out.
        Assert.Equal(new[] { "Won", "Speed" }, saved.ToJSON("values").fields.Keys);
        Assert.Equal(new[] { "Easy", "Hard" }, saved.ToJSON("modes").fields.Keys);
        Assert.Equal(new[] { "Score", "Time" }, saved.ToJSON("modes").ToJSON("Easy").ToJSON("values").fields.Keys);
    }
}
