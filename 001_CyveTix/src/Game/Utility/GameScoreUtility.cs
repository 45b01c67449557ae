/*
 * Keeps the running score of a session in one lazily created instance behind static wrappers;
 * until Init runs, Add, Update and Submit do nothing. Add accumulates into cuvalue, mirrors it
 * XOR-ed with protect in xsvalue, tallies per-id totals and notifies listeners. Update steps the
 * displayed vivalue toward cuvalue. UpdateBestScores and Submit read the score back from xsvalue
 * plus Bonus. Today's and all-time bests, both overall and per Mode, are persisted through
 * PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using CyveTix.Game.Data;

namespace CyveTix.Game.Utility
{
    public class GameScoreUtility
    {
        public static GameScoreUtility Instance { get; private set; }      // Game score instance

        private const int protect = 612537618;
        private int xsvalue = protect;             // Total value
        private int vivalue = 0;             // Visual value
        private int cuvalue = 0;                 // Current value
        private string format = null;       // Score format

        /// <summary>
        /// Number of Update calls between visual steps, set by Init.
        /// </summary>
        private int frequency = 0;
        private int updateCount = 0;

        /// <summary>
        /// Selects which per-mode PlayerPrefs keys UpdateBestScores writes.
        /// </summary>
        public static int Mode = 0;
        /// <summary>
        /// Added on top of the stored score by UpdateBestScores and Submit; Reset sets it back to
        /// 0.
        /// </summary>
        public static int Bonus = 0;
        /// <summary>
        /// Clamp bounds applied to cuvalue on every Add.
        /// </summary>
        public static int MinValue = 0;
        public static int MaxValue = int.MaxValue;

        /// <summary>
        /// Score for today
        /// </summary>
        public static int TodayBest
        {
            get { return PlayerPrefs.GetInt("todayBest", 0); }
            set { PlayerPrefs.SetInt("todayBest", value); }
        }

        /// <summary>
        /// Score date
        /// </summary>
        public static int TodayBestDate
        {
            get { return PlayerPrefs.GetInt("todayBestDate", 0); }
            set { PlayerPrefs.SetInt("todayBestDate", value); }
        }

        /// <summary>
        /// Today best score for game mode
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static int GetTodayBest(int mode)
        {
            // Per-mode keys append the mode number, so mode 2 reads "todayBest2".
            return PlayerPrefs.GetInt("todayBest" + mode.ToString(), 0);
        }

        /// <summary>
        /// Set today best score for game mode
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="value"></param>
        public static void SetTodayBest(int mode, int value)
        {
            PlayerPrefs.SetInt("todayBest" + mode.ToString(), value);
        }

        /// <summary>
        /// All time best score
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static int GetAlltimeBest(int mode)
        {
            return PlayerPrefs.GetInt("allTimeBest" + mode.ToString(), 0);
        }

        /// <summary>
        /// Set all time best
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="value"></param>
        public static void SetAlltimeBest(int mode, int value)
        {
            PlayerPrefs.SetInt("allTimeBest" + mode.ToString(), value);
        }

        /// <summary>
        /// Get today best date
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static int GetTodayBestDate(int mode)
        {
            return PlayerPrefs.GetInt("allTimeBestDate" + mode.ToString(), 0);
        }

        /// <summary>
        /// Set today best date
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="value"></param>
        public static void SetTodayBestDate(int mode, int value)
        {
            PlayerPrefs.SetInt("allTimeBestDate" + mode.ToString(), value);
        }

        /// <summary>
        /// Day of year
        /// </summary>
        public static int Date
        {
            get
            {
                // Day of year, 1 to 366, compared against stored dates to tell whether a best
                // belongs to an earlier day.
                return DateTime.Now.DayOfYear;
            }
        }

        /// <summary>
        /// Alltime best
        /// </summary>
        public static int AlltimeBest
        {
            get { return PlayerPrefs.GetInt("allTimeBest", 0); }
            private set
            {
                PlayerPrefs.SetInt("allTimeBest", value);
            }
        }

        /// <summary>
        /// Per-id tallies built by Add. Entries are mutable GameScore objects, so GetGameScore
        /// hands out the live entry.
        /// </summary>
        private Dictionary<string, GameScore> gameScores = new Dictionary<string, GameScore>();

        /// <summary>
        /// Init with format and frequency
        /// </summary>
        /// <param name="format"></param>
        /// <param name="frequency">Updates per second</param>
        public static void Init(string format, int frequency = 10)
        {
            // Repeated calls reuse the same instance but clear its score and tallies.
            if (Instance == null)
            {
                Instance = new GameScoreUtility();
            }
            Instance.format = format;
            // Turns updates per second into frames between steps at 60 frames per second: the
            // default 10 gives 6, and 7 gives 8 by integer division. This assumes Update is called
            // once per frame.
            Instance.frequency = 60 / frequency;
            Instance._Reset();
        }

        private string _ToString()
        {
            // A null format prints the plain number; otherwise format is used as a numeric format
            // string.
            return format == null ? vivalue.ToString() : vivalue.ToString(format);
        }

        private int _ToInt()
        {
            return vivalue;
        }

        /// <summary>
        /// Step sizes indexed by digit count. Index 0 yields 0, so stepping stops once vivalue
        /// equals cuvalue.
        /// </summary>
        private int[] digits = { 0, 1, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000 };


        /// <summary>
        /// Score reset
        /// </summary>
        public void _Reset()
        {
            gameScores.Clear();
            // Bonus is static but is still zeroed here; Mode, MinValue and MaxValue are left
            // unchanged.
            Bonus = 0;
            xsvalue = protect;
            cuvalue = 0;
            vivalue = 0;
        }

        /// <summary>
        /// Reset
        /// </summary>
        public static void Reset()
        {
            if (Instance != null)
            {
                Instance._Reset();
            }
        }

        /// <summary>
        /// Add value to cuvalue
        /// </summary>
        /// <param name="value"></param>
        public void _Add(int value, string id = "")
        {            
            // A null or empty id skips the per-id tally but still adds to the total.
            if (string.IsNullOrEmpty(id) == false)
            {
                if (gameScores.ContainsKey(id))
                {
                    gameScores[id].Count++;
                    gameScores[id].Score += value;
                }
                else
                {
                    gameScores.Add(id, new GameScore() { Count = 1, Score = value });
                }
            }
            cuvalue += value;
            // Clamping happens after the add, so with MinValue 0, a score of 30 plus -50 becomes
            // 0.
            cuvalue = Mathf.Clamp(cuvalue, MinValue, MaxValue);
            // xsvalue is rewritten from the clamped cuvalue on every add, and Reset restores the
            // pair together, so both always decode to the same number.
            xsvalue = cuvalue ^ protect;
        }

        private void _UpdateBestScores()
        {
            // XOR with protect a second time undoes the encoding done in _Add.
            int score = (xsvalue ^ protect) + Bonus;

            int day = Date;
            // A stored date from another day replaces today's best even with a lower score, so the
            // first result of a new day becomes that day's best.
            if (day != TodayBestDate || score > TodayBest)
            {
                TodayBest = score;
                TodayBestDate = day;
            }

            if (score > AlltimeBest)
            {
                AlltimeBest = score;
            }

            if (day != GetTodayBestDate(Mode) || score > GetTodayBest(Mode))
            {
                SetTodayBest(Mode, score);
                SetTodayBestDate(Mode, day);
            }

            if (score > GetAlltimeBest(Mode))
            {
                SetAlltimeBest(Mode, score);
            }
        }
        public static void UpdateBestScores()
        {
            if (Instance != null)
            {
                Instance._UpdateBestScores();
            }
        }

        private void _Submit(GameScoreSubmit func)
        {
            // The callback receives the same value that UpdateBestScores records.
            func((xsvalue ^ protect) + Bonus);
        }

        private int DigitsCount(int n, int count = 0)
        {
            // Counts base-ten digits recursively: 250 goes to 25, 2, 0 and returns 3, while 0
            // returns 0.
            return (n == 0) ? count : DigitsCount(n / 10, count + 1);
        }

        private int DigitValue(int n)
        {
            return digits[n];
        }

        /// <summary>
        /// Update visual score
        /// </summary>
        /// <param name="force"></param>
        private void _Update(bool force)
        {
            updateCount++;
            // A step happens only every frequency calls unless force is set. Each step moves
            // vivalue by the power of ten that has one digit fewer than the gap.
            if (updateCount >= frequency || force)
            {
                updateCount = 0;

                // Get difference value
                int v = cuvalue - vivalue;

                // Example: cuvalue 250 and vivalue 0 give a gap of 250, three digits, so the step
                // is 100. Next comes 200, then the gap of 50 steps by 10 up to 250, where a gap of
                // 0 ends stepping. Negative gaps use the same step sizes downward.
                if (v < 0)
                {
                    int count = DigitsCount(-v);
                    vivalue -= DigitValue(count);
                }
                else
                {
                    int count = DigitsCount(v);
                    vivalue += DigitValue(count);
                }
            }
        }

        public static void Submit(GameScoreSubmit func)
        {
            if (Instance != null)
            {
                Instance._Submit(func);
            }
        }

        public static void Update(bool force = false)
        {
            if (Instance != null)
            {
                Instance._Update(force);
            }
        }

        public static void Add(int value, string id = "")
        {
            if (Instance != null)
            {
                Instance._Add(value, id);

                // Listeners receive the unclamped value passed in, after the instance total has
                // been updated; nothing is sent before Init.
                foreach (IGameScoreListener listener in listeners)
                {
                    listener.ScoreUpdated(id, value);
                }
            }
        }

        /// <summary>
        /// Current value
        /// </summary>
        public static int Score
        {
            get
            {
                // Score is the exact current value, while GetValue and GetString return the
                // animated visual value.
                return (Instance == null) ? 0 : Instance.cuvalue;                
            }
        }

        public static string GetString()
        {
            return (Instance == null) ? "" : Instance._ToString();
        }

        public static int GetValue()
        {
            return (Instance == null) ? 0 : Instance._ToInt();
        }
        // Game scores
        public class GameScore
        {
            public int Count;
            public int Score;
        }

        public static GameScore GetGameScore(string id)
        {
            // Returns null for unknown ids and before Init.
            if(Instance == null || !Instance.gameScores.ContainsKey(id))
            {
                return null;
            }
            return Instance.gameScores[id];
        }

        // Listeners
        private static List<IGameScoreListener> listeners = new List<IGameScoreListener>();

        public static void AddListener(IGameScoreListener listener)
        {
            // Duplicates are ignored. The list is static, so listeners survive Reset and Init
            // until removed.
            if(!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public static void DelListener(IGameScoreListener listener)
        {
            if(listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }

        public static void RemoveListeners()
        {
            listeners.Clear();
        }
    }
}
