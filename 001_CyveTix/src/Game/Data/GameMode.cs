/*
 * Holds one game mode: its key/value settings and statistics values, with the same lookup and
 * conversion rules as GameData. It has no file of its own. GameData.ToJson and FromJsonString call
 * ToJson and FromJson to keep the mode's values inside the game's file under the mode name.
 * GameData.Init sets Game and then calls Init here. Find uses Game to fall back when an id is not
 * local, so Find needs GameData.Init to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;

namespace CyveTix.Game.Data
{
    [System.Serializable]
    public class GameMode : IStatisticsValueFinder
    {
        public string Id = "";
        public string Name = "";
        public string Description = "";
        public bool Enabled;

        [SerializeField]
        public List<KeyValuePair> Keys = new List<KeyValuePair>();

        [SerializeField]
        public List<StatisticsValue> Statistics = new List<StatisticsValue>();

        public StatisticsViewSettings StatView;

        [NonSerialized]
        public GameData Game;

        public bool HasKey(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                foreach (KeyValuePair item in Keys)
                {
                    if (string.Equals(item.Key, key))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public string this[string key]
        {
            get
            {
                if (!string.IsNullOrEmpty(key))
                {
                    foreach (KeyValuePair item in Keys)
                    {
                        if (string.Equals(item.Key, key))
                        {
                            return item.Value;
                        }
                    }
                }

                return "";
            }
        }

        /// <summary>
        /// A missing key gives 0, and non-numeric text throws FormatException.
        /// </summary>
        public int ToInt(string fieldName)
        {
            if (HasKey(fieldName))
            {
                return Convert.ToInt32(this[fieldName]);
            }
            return 0;
        }

        public long ToLong(string fieldName)
        {
            if (HasKey(fieldName))
            {
                return Convert.ToInt64(this[fieldName]);
            }
            return 0;
        }

        /// <summary>
        /// Uses the invariant culture, so a dot is the decimal separator whatever the device
        /// locale.
        /// </summary>
        public float ToFloat(string fieldName)
        {
            if (HasKey(fieldName))
            {
                return Convert.ToSingle(this[fieldName], CultureInfo.InvariantCulture.NumberFormat);
            }
            return 0;
        }

        public bool ToBoolean(string fieldName)
        {
            if (HasKey(fieldName))
            {
                return Convert.ToBoolean(this[fieldName]);
            }
            return false;
        }

        /// <summary>
        /// Only sets Owner. Parent/child links to game-level values are built by GameData.Init.
        /// </summary>
        public void Init()
        {
            foreach (StatisticsValue val in Statistics)
            {
                val.Owner = this;
            }
        }

        public StatisticsValue GetStatisticsValueData(string statId)
        {
            if (!string.IsNullOrEmpty(statId))
            {
                foreach (StatisticsValue item in Statistics)
                {
                    if (string.Equals(item.Id, statId))
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same rule as in GameData: an existing array is replaced only when it holds exactly five
        /// entries, otherwise the loaded numbers are dropped.
        /// </summary>
        private void SetStatisticsValue(string key, double[] values)
        {

            if (!string.IsNullOrEmpty(key))
            {
                foreach (StatisticsValue val in Statistics)
                {
                    if (val.Id == key)
                    {
                        if (val.Values.Length == 5)
                        {
                            val.Values = values;
                        }
                    }
                }
            }

        }

        public string ToJsonString()
        {
            return ToJson().serialized;
        }

        /// <summary>
        /// Reads the "values" object that ToJson writes. Ids that are not among this mode's values
        /// are skipped.
        /// </summary>
        public void FromJson(JSON json)
        {
            if (json.HasField("values"))
            {
                JSON values = json.ToJSON("values");

                foreach (string key in values.fields.Keys)
                {
                    SetStatisticsValue(key, values.ToArray<double>(key));
                }
            }
        }

        public JSON ToJson()
        {
            JSON json = new JSON();

            JSON values = new JSON();

            // Values with a calculation type, with a group, or with no StatisticsData are not
            // written.
            foreach (StatisticsValue item in Statistics)
            {
                StatisticsData info = GameStatistics.GetStatisticsData(item.Id);
                if (info != null)
                {
                    if (info.CalculationType == ValueCalculation.None)
                    {
                        if (!info.HasGroup)
                        {
                            values[item.Id] = item.Values;
                        }
                    }
                }
            }

            json["values"] = values;

            return json;
        }

        /// <summary>
        /// Id, StatView and Game are not copied. The copy keeps an empty Id and needs Game set,
        /// through GameData.Init, before Find can fall back.
        /// </summary>
        public static GameMode Duplicate(GameMode mode)
        {
            GameMode copy = new GameMode();
            copy.Name = mode.Name;
            copy.Description = mode.Description;
            copy.Enabled = mode.Enabled;

            for (int i = 0; i < mode.Keys.Count; i++)
            {
                copy.Keys.Add(new KeyValuePair() { Key = mode.Keys[i].Key, Value = mode.Keys[i].Value });
            }
            for (int i = 0; i < mode.Statistics.Count; i++)
            {
                copy.Statistics.Add(StatisticsValue.Duplicate(mode.Statistics[i]));
            }

            return copy;
        }

        /// <summary>
        /// Search order is this mode, then the game, then the game's System.
        /// </summary>
        public StatisticsValue Find(string id)
        {
            foreach (StatisticsValue val in Statistics)
            {
                if (string.Equals(id, val.Id))
                {
                    return val;
                }
            }
            return this.Game.Find(id);
        }

        public IStatisticsValueFinder GetOwner()
        {
            return this.Game;
        }
    }
}
