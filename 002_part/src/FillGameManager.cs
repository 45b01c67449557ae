/*
 * Runs a timed board-filling round as a scene singleton. The board is a square of tilemaps: layer
 * 0 holds base tiles, and each later layer holds the placed cells of one color. Pickers offer
 * random pawn sets, and after each move CheckPickerTiles refills them, detects when nothing fits,
 * and rescores every color layer by flood-filling connected groups. A countdown drives the clock
 * animation, ticking and the end of the round. The state flow goes from the intro dialogs through
 * GameBegan to Play, then to GameEnded, where the remaining seconds become a bonus, records are
 * stored and the result dialog submits the score.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Tilemaps;

using CyveTix.Audio;
using CyveTix.Game;
using CyveTix.Game.UI;
using CyveTix.Game.Asset;
using CyveTix.Game.Utility;
using CyveTix.Game.CrossPromotion;

using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class FillGameManager : GameStateManager
{
    public static FillGameManager Instance { get; private set; }

    public GameState GameState
    {
        get { return (GameState)GetGameState(); }
        set { SetGameState((int)value); }
    }

    public GameState NextState
    {
        get { return (GameState)GetNextState(); }
    }

    public Grid grid;
    public Tilemap[] tilemaps;
    public RuleTile ruleTile;
    public TileBase baseTile;
    public GameObject rotateButtons;

    public int Size;

    public int ColorCount = 5;
    public ColorPalette palette;
    public PawnCells[] cellOptions;

    /// <summary>
    /// pickerSlots is indexed in step with pickers in CheckPickerTiles, so it needs at least as
    /// many entries.
    /// </summary>
    public PickerSlot[] pickerSlots;
    public Picker[] pickers;

    private BoundsInt bounds;

    public Image imageLTime;

    public UITextList textLTime;
    public UITextList textLScore;

    public GameObject[] fillEffect;

    public GameNotify notifyPanel;

    /// <summary>
    /// One int per board cell, indexed x + y * Size, reused as scratch space by the flood fill in
    /// CalculateTilemapScore.
    /// </summary>
    private int[] visitTable;

    public UICameraOrthoFitter cameraFitter;

    public RectTransform pointArea;
    public ShowPoint pointPrefab;

    public bool AllowRotation;

    public Animator ClockAnimator;

    /// <summary>
    /// Counts how many clock warnings have played, 0 to 2, so the first two thresholds each fire
    /// once.
    /// </summary>
    private int clockCounter;

    void Awake ()
    {
        // The setting is written as true just before it is read, so rotation and its buttons are
        // always on here.
        GameSettings.AllowRotation = true;

        AllowRotation = GameSettings.AllowRotation;

        rotateButtons.SetActive(AllowRotation);

        Instance = this;

        ConnectMenu.OnMoveSkillzToGame();

        imageLTime.enabled = false;

        GameScoreUtility.Init("0000", 10);

        ColorCount = GameSettings.ColorCount;
       
        // Time runs down from MatchTime seconds to zero, firing TimeChanged on updates and
        // TimeLimit at zero.
        TimeSpan limit = TimeSpan.FromSeconds(GameSettings.MatchTime);

        GameTimeUtility.TimeChanged += TimeChanged;
        GameTimeUtility.TimeLimit += TimeLimit;

        GameTimeUtility.Init(limit, TimeSpan.Zero, GameTimeUtility.TimeState.DecreaseToLimit);

        // Only Minutes and Seconds are shown, so 180 s displays as "3:00".
        textLTime.SetText(0, limit.Minutes.ToString("0") + ":" + limit.Seconds.ToString("00"));
        textLScore.SetText(0, "00000");
    }

    void OnDestroy ()
    {
        // The handlers are static events, so they are removed here to stop the timer from calling
        // into a destroyed manager.
        GameTimeUtility.TimeChanged -= TimeChanged;
        GameTimeUtility.TimeLimit -= TimeLimit;
    }

    private bool SetRecord(int score)
    {
        // Best scores are stored per board size under "record" plus Size, so an 8x8 board uses
        // "record8".
        var record = GetRecord();

        if (score > record) {
            PlayerPrefs.SetInt("record" + Size.ToString(), score);
            return true;
        }

        return false;
    }

    private int GetRecord()
    {
        return PlayerPrefs.GetInt("record" + Size.ToString(), 0);
    }

    private void SetToday(int day)
    {
        PlayerPrefs.SetInt("today", day);
    }

    private int GetToday()
    {
        return PlayerPrefs.GetInt("today", 0);
    }

    private int GetTodayRecord()
    {
        // The "today" key holds the day of year of the last stored daily score; on any other day
        // the daily best counts as 0.
        if(DateTime.Now.DayOfYear != GetToday()) {
            return 0;
        }

        return PlayerPrefs.GetInt("today" + Size.ToString(), 0);
    }

    private bool SetTodayRecord(int score)
    {
        var todayRecord = GetTodayRecord();

        // On a new day the stored daily score is replaced even if the new one is lower, and the
        // stored day is updated.
        if (score > todayRecord || DateTime.Now.DayOfYear != GetToday()) {
            
            SetToday(DateTime.Now.DayOfYear);

            PlayerPrefs.SetInt("today" + Size.ToString(), score);
            return true;
        }

        return false;
    }

    private void ReportFinalScore(int score)
    {
        // The score is set before and after the hand-off call; the scene load then leaves this
        // game scene.
        SubmitMenu.score = score;
        ConnectMenu.OnMoveGameToSkillz();

        SubmitMenu.score = score;
        SceneManager.LoadScene("submitScene");
    }

    private void ReportCurrentScore(int score)
    {
        // Live score updates are sent only while the external match reports it is in progress.
        if (SkillzCrossPlatform.IsMatchInProgress())
            SkillzCrossPlatform.UpdatePlayersCurrentScore(score);

    }

    public static int RandomValue(int min, int max)
    {
        return SkillzCrossPlatform.Random.Range(min, max);
    }

    public static float RandomValue(float min, float max)
    {
        return SkillzCrossPlatform.Random.Range(min, max);
    }

    public void ShowNotify(string msg,string more="")
    {
        notifyPanel.Show(msg, more);
    }

    public void FillEffect(int type, Vector2 p)
    {
        // Always uses the first effect prefab; type only selects the particle start color from the
        // palette.
        var effGrid = Instantiate(fillEffect[0], p, Quaternion.identity);
        var ps = effGrid.GetComponent<ParticleSystem>();
        var main = ps.main;

        main.startColor = palette.GetColor(type);
    }

    private void RingAClock(TimeSpan time)
    {

        // time is the remaining time. Going down, the clock animation plays once below 121 s, once
        // below 61 s, and then again on every update below 11 s, since clockCounter stays at 2.
        if(clockCounter==0 && time.TotalSeconds < 121)
        {
            ClockAnimator.Play("Clock");
            clockCounter = 1;
        }

        if (clockCounter == 1 && time.TotalSeconds < 61)
        {
            ClockAnimator.Play("Clock");
            clockCounter = 2;
        }

        if (clockCounter == 2 && time.TotalSeconds < 11)
        {
            ClockAnimator.Play("Clock");
        }
    }
    int lastSecond;

    private void TimeChanged(TimeSpan time)
    {
        RingAClock(time);

        // Under 10 s a tick plays once per change of the seconds digit. Above it lastSecond keeps
        // tracking, so the first tick plays when 10 turns to 9.
        if (time.TotalSeconds < 10)
        {
            if(lastSecond != time.Seconds)
            {
                lastSecond = time.Seconds;
                AudioManager.PlaySound("tick");
            }

            imageLTime.enabled = true;
            imageLTime.color = new Color(1, 0, 0, 0.6431373f);
            textLTime.SetColor(0, new Color(1, 0.2509804f, 0.2509804f, 1));
        }
        else
            lastSecond = time.Seconds;

        textLTime.SetText(0, time.Minutes.ToString("0") + ":" + time.Seconds.ToString("00"));
    }

    private void TimeLimit(TimeSpan limit)
    {
        HapticFeedback.Instance.vibrate(CyveTix.Game.Utility.HapticFeedbackType.HEAVY, HapticFeedbackLevel.GameMin);

        // Ending is deferred so a piece already picked up can still be placed before GameEnded.
        StartCoroutine(WaitForTasksEnded(1));
    }

    /// <summary>
    /// The state becomes GameBegan only after the info dialog closes. OnGameStateChanged then moves
    /// it straight on to Play. Until this version's how-to-play has been watched, its pager shows first.
    /// </summary>
    void Start ()
    {
        CreateTilemap(GameSettings.BoardSize);

        CameraShader.Instance.Fade(-0.75f, delegate
        {
        });

        Dictionary<string,object> info = new Dictionary<string, object>();

        info.Add("size", GameSettings.BoardSize.ToString());
        info.Add("count", GameSettings.ColorCount.ToString());
        info.Add("time", GameSettings.MatchTime.ToString());
        info.Add("rotate", AllowRotation.ToString());

        UnityEngine.Events.UnityAction showInfo = delegate ()
        {
            UISimpleDialogGroup.Instance.Show("info", info, delegate ()
            {
                GameState = GameState.GameBegan;
            });
        };

        if (!GameSettings.IsHowToPlayWatched()) {
            UISimpleDialogGroup.Instance.Show("help", delegate ()
            {
                GameSettings.HowToPlayWatched();
                showInfo();
            });
        } else {
            showInfo();
        }

    }

    /// <summary>
    /// Moves to Play only once the scene UI reports it has initialized.
    /// </summary>
    IEnumerator WaitForUI()
    {
        yield return new WaitUntil(() => UISceneManager.Instance.Initialized);

        GameState = GameState.Play;
    }

    public void PauseGame()
    {

        // Pausing only acts during Play; dialog button 0 resumes and any other button ends the
        // round.
        if(GameState == GameState.Play) {
            AudioManager.PlaySound("button");
            GameState = GameState.Paused;

            UISimpleDialogGroup.Instance.Show("pause", delegate (int index)
            {
                if (index == 0)
                    GameState = GameState.Play;
                else
                    GameState = GameState.GameEnded;
            });
        }  
    }

    void OnApplicationPause(bool pause)
    {
        // Losing app focus during Play opens the pause dialog, so the timer stops while the app is
        // away.
        if (pause)
            PauseGame();
    }

    public void CreateTilemap(int size)
    {
        Size = size;

        cameraFitter.WorldUnits = size;

        visitTable = new int[size * size];

        // Odd boards are shifted half a cell so the centred cell range still sits on the world
        // origin.
        if ((size % 2) == 1) {
            grid.transform.position = new Vector3(-0.5f, -0.5f, 0);
        } else {
            grid.transform.position = new Vector3(0, 0, 0);
        }

        // C# division truncates toward zero: size 8 gives -4 (cells -4..3) and size 7 gives -3
        // (cells -3..3).
        int x = -size / 2;
        int y = -size / 2;

        bounds = new BoundsInt(y, x, 0, size, size, 1);
        
        for (int j = 0; j < size; j++) {
            for (int i = 0; i < size; i++) {
                tilemaps[0].SetTile(new Vector3Int(y + i, x + j, 0), baseTile);
            }
        }

        // Layer i shows color i-1, so a pawn of type t is drawn on tilemaps[t+1].
        for(int i = 1; i < tilemaps.Length; i++) {
            tilemaps[i].color = palette.GetColor(i-1);
        }
    }

    void ResetVisitTable(int value)
    {
        for (int i = 0; i < visitTable.Length; i++)
            visitTable[i] = value;
    }

    public BoundsInt GetBounds()
    {
        return bounds;
    }

    public Vector2Int WorldToCellPosition(Vector2 p)
    {
        return (Vector2Int)tilemaps[1].WorldToCell(p);
    }

    public Vector2 CellToWorldPosition(Vector2Int p)
    {
        return tilemaps[1].CellToWorld((Vector3Int)p);
    }

    public TileBase GetTile(int map, Vector2Int cell)
    {
        return tilemaps[map].GetTile((Vector3Int)cell);
    }

    /// <summary>
    /// Maps a board cell to zero-based table coordinates; for size 8, cell (-4,-4) becomes (0,0).
    /// </summary>
    Vector2Int CellToTable(Vector2Int c)
    {
        return new Vector2Int(c.x - bounds.x, c.y - bounds.y);
    }

    static int counter = 0;

    /// <summary>
    /// Recursive four-way flood fill: each occupied cell (1) is counted in the shared counter and
    /// cleared to 0, so each cell is counted once. Off-board or empty cells end the recursion, and
    /// the call depth can reach Size*Size.
    /// </summary>
    void VisitTable(int x,int y)
    {
       
        if (x < 0 || x >= Size) return;

        if (y < 0 || y >= Size) return;

        if (visitTable[x + y * Size] == 1)
        {
            counter++;

            visitTable[x + y * Size] = 0;

            VisitTable(x + 1, y);
            VisitTable(x - 1, y);
            VisitTable(x, y - 1);
            VisitTable(x, y + 1);
        }
    }

    int CalculateTilemapScore(int index)
    {
        Tilemap t = tilemaps[index];

        
        foreach (var p in bounds.allPositionsWithin) {
            Vector2Int p0 = CellToTable( (Vector2Int)p );

            TileBase tile = t.GetTile(p);

            // Marks cells of this color layer as 1 and all others as 0 before the group search.
            visitTable[p0.x + p0.y * Size] = (tile != null) ? 1 : 0;
        }

        int score = 0;

        for (int y=0;y<Size; y++)
        {
            for(int x=0;x<Size;x++)
            {
                // Starting cells already cleared by an earlier fill give counter 0 and add
                // nothing, so each connected group scores once.
                counter = 0;

                VisitTable(x,y);

                score += ColorScore(counter);
            }
        }

        return score;
    }

    /// <summary>
    /// Adds 10, 20, 30 and so on per cell, so a group of n cells is worth 5 * n * (n + 1): 3 cells
    /// give 60, and two groups of 2 and 3 give 30 + 60 = 90.
    /// </summary>
    int ColorScore(int count)
    {
        int score = 0;

        for (int  i=0;i<count;i++)
        {
            score += (i+1) * 10;
        }
        return score;
    }

    public void UpdateTilemapScores()
    {
        var prevScore = GameScoreUtility.Score;

        for (int i=0;i<ColorCount; i++)
        {
            var key = "s" + i.ToString();

            var gameScore = GameScoreUtility.GetGameScore(key);

            int score = CalculateTilemapScore(i + 1);

            if (gameScore != null) {
                // Each color keeps its own score key "s"+i. Only the change from the stored value
                // is added, so the key follows the layer's current score rather than adding it
                // again.
                GameScoreUtility.Add(score - gameScore.Score, key);
            } else {

                GameScoreUtility.Add(score, key);
            }
        }

        int newPoint = GameScoreUtility.Score - prevScore;

        // Only a net gain shows a "+n" popup; an unchanged or lower total shows none.
        if(newPoint > 0)
        {
            ShowPoint point = Instantiate(pointPrefab);
            
            point.SetText("+" + newPoint);
            point.transform.SetParent(pointArea, false);
        }
    }

    public void SetTile(int map, Vector2Int cell)
    {
        tilemaps[map].SetTile((Vector3Int) cell, ruleTile);
    }

    public bool HasTile(Vector2Int cell)
    {
        // Checks only color layers 1..ColorCount; the base layer 0 is filled everywhere and
        // ignored.
        for (int i = 0; i < ColorCount; i++) {
            if(GetTile(i + 1, cell) != null) {
                return true;
            }
        }

        return false;
    }

    public Color GetColorWithType(int type)
    {
        return palette.GetBrighterColor(type, 0.2f);
    }

    public void CreateRandomPicker(Picker picker)
    {
        AudioManager.PlaySound("createpawns");

        // The modulo and +1 put pos in 1..15 for non-negative random values, so the four bits
        // never all clear and at least one pawn gets a color.
        int pos = RandomValue(0, 9999) % 15 + 1;

        for (int i = 0; i < 4; i++) {
            int v = 1 << i;

            // Bit i chooses whether pawn i exists: pos 5 (binary 0101) colors pawns 0 and 2 and
            // sets pawns 1 and 3 to -1. picker.pawns needs at least four entries.
            if((pos & v) == v) {
                picker.pawns[i].Type = RandomValue(0, 9999) % ColorCount;
            } else {
                picker.pawns[i].Type = -1;
            }
        }

        picker.ResetPosition();
        picker.BuildSpriteShape();
    }

    bool HasAnyPickerTiles()
    {
        foreach (var p in pickers)
        {
            if (p.HasTiles()) {
                return true;
            }
        }

        return false;
    }

    public Picker FindClosestEmptyPicker(Vector2 p)
    {
        // Returns null when every picker still holds tiles.
        float minD = float.MaxValue;
        Picker empty = null;

        foreach (var picker in pickers) {
            if (picker.HasTiles() == false) {
                var d = (picker.WorldPosition - p).magnitude;

                if(d < minD) {
                    minD = d;
                    empty = picker;
                }
            }
        }

        return empty;
    }

    public PickerSlot FindClosestPickerSlot(Vector2 p)
    {
        float minD = float.MaxValue;
        PickerSlot slot = null;

        foreach (var s in pickerSlots) {
            var d = (s.WorldPosition - p).magnitude;

            if (d < minD) {
                minD = d;
                slot = s;
            }
        }

        return slot;
    }

    bool CanPlaceAnyPickers()
    {
        for (int i=0;i<pickers.Length;i++) {
            if (pickers[i].HasTiles()) {
                if (pickers[i].IsItPossiblePlaceToGrid())
                {
                    return true;
                }
            }
        }

        return false;
    }

    void MessageOutOfMoves()
    {
        AudioManager.PlaySoundAfterDelay("no_moves",0.2f);

        HapticFeedback.Instance.vibrate(CyveTix.Game.Utility.HapticFeedbackType.HEAVY, HapticFeedbackLevel.GameMin);
        ShowNotify("Out Of Moves");
    }

    public void CheckPickerTiles()
    {
        // New sets are dealt only when every picker is empty, and then all of them are refilled
        // together.
        if (HasAnyPickerTiles() == false) {

            for (int i = 0; i < pickers.Length; i++) {
                pickerSlots[i].Show();

                CreateRandomPicker(pickers[i]);
            }
        }

        // Out of moves means no picker holding tiles fits anywhere on the grid. The round then
        // ends only if it was in Play.
        if(CanPlaceAnyPickers() == false) {

            if (GameState == GameState.Play) {
                Invoke("MessageOutOfMoves", 1.5f);

                GameState = GameState.WaitForEnd;
                GameOverAfterTime(3.0f, false);
            }
        }

        // Scores are recomputed on every check, and the running score is submitted only when it
        // differs from the last submitted value.
        UpdateTilemapScores();

       if(updatedScore != GameScoreUtility.Score) {

            updatedScore = GameScoreUtility.Score;

            GameScoreUtility.Submit(ReportCurrentScore);
        }
    }

    void GameOver()
    {
        GameState = GameState.GameEnded;
    }

    /// <summary>
    /// Enters WaitEndTime, which does not advance the timer, then waits for any held piece to be
    /// released and the given delay before ending.
    /// </summary>
    IEnumerator WaitForTasksEnded(float time)
    {
        GameState = GameState.WaitEndTime;

        AudioManager.PlaySound("times_up");

        if (Picker.Selected == null)
        {
            ShowNotify("TIME'S UP");
        }
        else
            ShowNotify("TIME'S UP", "You can place a picked piece");

        yield return new WaitUntil(() => Picker.Selected == null);

        yield return new WaitForSeconds(time);

        GameState = GameState.GameEnded;
    }

    public void GameOverAfterTime(float time,bool forced=false)
    {
        // The non-short-circuit | still gives the usual result: the delay starts in Play, or in
        // any state when forced is true.
        if (GameState == GameState.Play | forced) {
            GameState = GameState.WaitEndTime;

            Invoke("GameOver", time);
        }
    }

    int updatedScore;

    void UpdateUI()
    {
        // en-US formatting adds comma group separators, so 12345 shows as "12,345".
        textLScore.SetText(0, GameScoreUtility.GetValue().ToString("n0", new CultureInfo("en-US")));
    }

    protected override void UpdateGame ()
	{
        UpdateUI();
    }
	
	protected override void OnGameState (int state)
	{
		switch ((GameState)state) {
		case GameState.GameBegan:
			
			break;
		// The timer advances only in Play and WaitForEnd, so Paused and WaitEndTime freeze the
		// clock.
		case GameState.Play:
		case GameState.WaitForEnd:

                GameTimeUtility.Update(Time.deltaTime);

            break;
		case GameState.GameEnded:

			break;
		}

        GameScoreUtility.Update(false);
	}
	
	
	protected override void OnGameStateChanged (int state)
	{
		Debug.Log ("OnGameStateChanged() - state: " + (GameState)state);
		switch ((GameState)state) {
		case GameState.GameBegan:

                // GameBegan is passed through at once, so entering Play runs CheckPickerTiles,
                // which deals the first pieces and creates the per-color score keys.
                GameState = GameState.Play;

			break;
		case GameState.Play:

                CheckPickerTiles();

                break;
		case GameState.GameEnded:

                // The bonus is the whole seconds left on the countdown, so a board cleared with
                // 42.7 s remaining adds 42.
                int bonus = (int) GameTimeUtility.Time.TotalSeconds;
                int score = GameScoreUtility.Score;
            
                GameScoreUtility.Bonus = bonus;
                GameScoreUtility.UpdateBestScores();

                // Both the all-time and daily records compare the score with the bonus included.
                bool record =        SetRecord(score + bonus);
                bool todayRecord =     SetTodayRecord(score + bonus);

                Dictionary<string, object> info = new Dictionary<string, object>();

                info.Add("count", ColorCount.ToString());

                for (int i=0;i<ColorCount;i++) {
                    string key = "s" + i;

                    // Relies on every color key already existing, which UpdateTilemapScores
                    // creates on the first CheckPickerTiles.
                    int value = GameScoreUtility.GetGameScore(key).Score;

                    info.Add(key, value.ToString());
                }

                info.Add("bonus", bonus.ToString());
                info.Add("score", score.ToString());
                info.Add("record", GetRecord().ToString());
                info.Add("type","");

            // The result type is "all" for a new best, otherwise "today" for a new daily best with
            // that daily value shown, otherwise empty.
            if (record) {
                    info["type"] =  "all";
            }



            if (!record && todayRecord) {
                    info["record"] = GetTodayRecord().ToString();
                    info["type"] = "today";
             }

                UISimpleDialogGroup.Instance.Show("result", info, delegate ()
                {
        
                    GameScoreUtility.Submit(ReportFinalScore);

                });

            break;
        }

        GameScoreUtility.Update(false);
    }
}
