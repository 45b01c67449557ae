/*
 * Tracks one game clock as a TimeSpan in a lazily created singleton; Init configures it and Update
 * advances it by a caller-supplied number of seconds. Depending on TimeState, the clock counts up
 * or down and can clamp at a limit, where it raises TimeLimit. TimeChanged reports the value after
 * Init and after every Update. Both static delegates outlive the instance, so RemoveEvents clears
 * them between games.
 */
using System;
using UnityEngine;

namespace CyveTix.Game.Utility
{
    public class GameTimeUtility
    {
        public enum TimeState
        {
            Increase = 0,
            Decrease,
            IncreaseToLimit,
            DecreaseToLimit,
            Stopped
        }

        private static GameTimeUtility instance;
        private static GameTimeUtility Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameTimeUtility();
                }
                return instance;
            }
        }

        public static GameTimeLimit TimeLimit;
        public static GameTimeChanged TimeChanged;

        public static void RemoveEvents()
        {
            if (TimeLimit != null)
            {
                // GetInvocationList returns a copy, so unsubscribing inside the loop does not
                // disturb the iteration.
                foreach (Delegate del in TimeLimit.GetInvocationList())
                {
                    TimeLimit -= (GameTimeLimit)del;
                }
            }

            if (TimeChanged != null)
            {
                foreach(Delegate del in TimeChanged.GetInvocationList())
                {
                    TimeChanged -= (GameTimeChanged)del;
                }
            }
        }

        private TimeState state;
        private TimeSpan time;
        private TimeSpan limit;

        public static TimeSpan Time {
            get {
                return Instance.time;
            }
        }

        private void _Init(TimeSpan time, TimeSpan limit, TimeState state)
        {
            this.time = time;
            this.state = state;
            this.limit = limit;
            // Subscribers receive the starting time immediately.
            if (TimeChanged != null)
            {
                TimeChanged(time);
            }
        }

        /// <summary>
        /// Init time utility
        /// </summary>
        /// <param name="time"></param>
        /// <param name="state"></param>
        public static void Init(TimeSpan time, TimeSpan limit, TimeState state)
        {
            Instance._Init(time, limit, state);
        }

        /// <summary>
        /// Update time method
        /// </summary>
        /// <param name="t"></param>
        private void _Update(float t)
        {
            // Stopped has no case, so the time stays unchanged, but TimeChanged still fires below.
            switch(state)
            {
                case TimeState.Increase:                    
                    time = time.Add(TimeSpan.FromSeconds(t));
                    break;
                case TimeState.IncreaseToLimit:                
                    time = time.Add(TimeSpan.FromSeconds(t));
                    // Example: time 9.8 s, limit 10 s and t 0.5 give 10.3 s, which is clamped to
                    // 10 s.
                    if (time >= limit)
                    {
                        time = limit;
                        if (TimeLimit != null)
                        {
                            TimeLimit(limit);
                            state = TimeState.Stopped;
                        }
                    }
                    break;
                case TimeState.Decrease:
                    time = time.Subtract(TimeSpan.FromSeconds(t));
                    break;
                case TimeState.DecreaseToLimit:
                    time = time.Subtract(TimeSpan.FromSeconds(t));
                    // Counting down from 0.3 s toward a limit of 0 with t 0.5 lands at -0.2 s,
                    // which is clamped to 0.
                    if (time <= limit)
                    {
                        time = limit;
                        if (TimeLimit != null)
                        {
                            TimeLimit(limit);
                            state = TimeState.Stopped;
                        }
                    }
                    break;
            }
            if (TimeChanged != null)
            {
                TimeChanged(time);
            }
        }

        public static void Update(float t)
        {
            Instance._Update(t);
        }

    }
}
