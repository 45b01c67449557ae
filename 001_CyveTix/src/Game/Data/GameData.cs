/*
 * Holds one game's definition (key/value settings, statistics values and modes) and stores its
 * statistics values in a JSON file under the app's persistent data path. Init must run after the
 * data is loaded or duplicated. It links each game-level value to matching mode-level values as
 * children and gives every mode a back-reference, which GameMode.Find relies on. SaveStatistics
 * writes ToJson as one line, and LoadStatistics reads that line back through FromJsonString, which
 * hands each mode its own sub-object by mode name. Find looks up a statistic id among this game's
 * values, then falls back to System.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Globalization;
using System;

namespace CyveTix.Game.Data
{
    [System.Serializable]
    public class GameData : IStatisticsValueFinder
    {
        /// <summary>
        /// Default id. FileName is built from it, so each game needs a distinct Id to get its own
        /// statistics file.
        /// </summary>
        public string Id = "Game_";
        public string Name = "Game";
        public string Description = "";
        public bool Enabled = false;
        public string GameType = "";
        /// <summary>
        /// Settings as string pairs. Every lookup scans in order and the first entry with a
        /// matching key wins, so later duplicates are never read.
        /// </summary>
        [SerializeField]
        public List<KeyValuePair> Keys = new List<KeyValuePair>();

        [SerializeField]
        public List<StatisticsValue> Statistics = new List<StatisticsValue>();

        [SerializeField]
        public List<GameMode> Modes = new List<GameMode>();

        public StatisticsViewSettings StatView;

        /// <summary>
        /// Not serialized. It must be assigned from outside before Find misses a local id, because
        /// Find then calls through it.
        /// </summary>
        [System.NonSerialized]
        public GameSystem System;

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
        /// Parses with Convert.ToInt32 under the current culture. A missing key gives 0, while a
        /// present but non-numeric value such as "abc" throws FormatException.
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
        /// Uses the invariant culture, so "1.5" reads as 1.5 even on a device whose locale uses a
        /// comma as decimal separator. A missing key gives 0.
        /// </summary>
        public float ToFloat(string fieldName)
        {
            if (HasKey(fieldName))
            {
                return Convert.ToSingle(this[fieldName], CultureInfo.InvariantCulture.NumberFormat);
            }
            return 0;
        }

        /// <summary>
        /// Convert.ToBoolean accepts "True" or "false" in any case and throws on other text. A
        /// missing key gives false.
        /// </summary>
        public bool ToBoolean(string fieldName)
        {
            if (HasKey(fieldName))
            {
                return Convert.ToBoolean(this[fieldName]);
            }
            return false;
        }

        /// <summary>
        /// Mode ids in list order. GetModeNames gives the names in the same order.
        /// </summary>
        public string[] ModeIds
        {
            get
            {
                List<string> res = new List<string>();

                for (int i = 0; i < Modes.Count; i++)
                {
                    res.Add(Modes[i].Id);
                }

                return res.ToArray();
            }
        }

        public List<GameMode> FindModes(Predicate<GameMode> match)
        {
            return Modes.FindAll(match);
        }

        string FileName
        {
            get
            {
                // For Id "Game_1" this yields "GameStats_Game_1.json".
                return "GameStats_" + Id + ".json";
            }
        }

        string SavePath
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, FileName);
            }
        }

        public bool HasStatistics()
        {
            return File.Exists(SavePath);
        }

        public void DeleteStatistics()
        {
            if (HasStatistics())
            {
                File.Delete(SavePath);
            }
        }

        /// <summary>
        /// Clears and rebuilds the parent/child links, so calling it again does not add children
        /// twice. For a game value whose StatisticsData has GroupId "X", every mode value with Id
        /// "X" becomes its child, so two modes that each define "X" give two children. Values with
        /// no StatisticsData entry get no children.
        /// </summary>
        public void Init()
        {
            foreach (StatisticsValue val in Statistics)
            {
                val.Childs.Clear();
                val.Owner = this;
                StatisticsData info = GameStatistics.GetStatisticsData(val.Id);
                if (info != null)
                {
                    foreach (GameMode mode in Modes)
                    {
                        foreach (StatisticsValue modeValue in mode.Statistics)
                        {
                            if (string.Equals(info.GroupId, modeValue.Id))
                            {
                                val.Childs.Add(modeValue);
                                modeValue.Parent = val;
                            }
                        }
                    }
                }
            }

            // Modes are initialised after the links are built, and each mode gets its Game
            // reference here.
            foreach (GameMode mode in Modes)
            {
                mode.Game = this;
                mode.Init();
            }
        }

        public void SaveStatistics()
        {

            string jsonString = ToJsonString();

            if (jsonString != null)
            {
                // FileMode.Create replaces any earlier file, so only the latest snapshot is kept.
                using (Stream stream = File.Open(SavePath, FileMode.Create, FileAccess.Write))
                {
                    using (StreamWriter w = new StreamWriter(stream))
                    {
                        w.WriteLine(jsonString);
                    }
                }
            }
        }

        /// <summary>
        /// Reads only the first line, matching the single line SaveStatistics writes. Any failure,
        /// including a missing file or bad JSON, is caught and logged, and values not yet set keep
        /// what they held.
        /// </summary>
        public void LoadStatistics()
        {
            try
            {
                using (Stream stream = File.Open(SavePath, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader r = new StreamReader(stream))
                    {
                        string jsonString = r.ReadLine();
                        if (jsonString != null)
                        {
                            FromJsonString(jsonString);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("GameData.LoadStatistics() - failed for reason: " + e.Message);
            }
        }

        private void FromJsonString(string jsonString)
        {
            JSON json = new JSON(jsonString);

            if (json.HasField("values"))
            {
                JSON values = json.ToJSON("values");

                // Each key under "values" is a statistic id mapped to an array of numbers.
                foreach (string key in values.fields.Keys)
                {
                    SetStatisticsValue(key, values.ToArray<double>(key));
                }
            }

            if (json.HasField("modes"))
            {
                JSON modesJson = json.ToJSON("modes");

                // Modes are matched by Name, the same key ToJson writes, so after a mode is
                // renamed its stored values are not read.
                foreach (GameMode mode in Modes)
                {
                    if (modesJson.HasField(mode.Name))
                    {
                        mode.FromJson(modesJson.ToJSON(mode.Name));
                    }
                }
            }

        }

        /// <summary>
        /// Replaces the array only on values whose current array holds exactly five entries. For
        /// any other length the loaded numbers are dropped, and ids with no matching value are
        /// ignored.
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


        public string[] GetModeNames()
        {
            List<string> res = new List<string>();
            foreach (GameMode mode in Modes)
            {
                res.Add(mode.Name);
            }

            return res.ToArray();
        }

        public GameMode GetModeWithIndex(int index)
        {
            // Out-of-range indexes, including negatives, give null instead of throwing.
            if (index < 0 || index >= Modes.Count)
            {
                return null;
            }

            return Modes[index];
        }

        /// <summary>
        /// Ordinal by default. Pass StringComparison.OrdinalIgnoreCase to match names in any case.
        /// Returns the first match or null.
        /// </summary>
        public GameMode GetModeWithName(string name, StringComparison comparison = StringComparison.Ordinal)
        {
            if (!string.IsNullOrEmpty(name))
            {
                foreach (GameMode mode in Modes)
                {
                    if(string.Equals(mode.Name, name, comparison))
                    {
                        return mode;
                    }
                }
            }

            return null;
        }

        public GameMode GetModeWithId(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                foreach (GameMode mode in Modes)
                {
                    if (string.Equals(mode.Id, id))
                    {
                        return mode;
                    }
                }
            }

            return null;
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

        public JSON ToJson()
        {
            JSON json = new JSON();

            Dictionary<string, JSON> modes = new Dictionary<string, JSON>();

            // Mode names become dictionary keys, so two modes with the same Name make Add throw
            // ArgumentException.
            for (int i = 0; i < Modes.Count; i++)
            {
                modes.Add(Modes[i].Name, Modes[i].ToJson());
            }

            json["modes"] = modes;

            JSON values = new JSON();

            // Only values whose StatisticsData has no calculation type and no group are written.
            // The others, and ids with no StatisticsData, are left out of the file.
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

        public string ToJsonString()
        {
            return ToJson().serialized;
        }

        /// <summary>
        /// Copies Name, Description, Enabled, GameType and the key pairs, and duplicates statistics
        /// and modes through their own Duplicate methods. Id, StatView and System are not copied,
        /// so the copy keeps Id "Game_" until one is set. Call Init on the copy to rebuild its
        /// links.
        /// </summary>
        public static GameData Duplicate(GameData data)
        {
            GameData copy = new GameData();
            copy.Name = data.Name;
            copy.Description = data.Description;
            copy.Enabled = data.Enabled;
            copy.GameType = data.GameType;

            for (int i = 0; i < data.Keys.Count; i++)
            {
                copy.Keys.Add(new KeyValuePair() { Key = data.Keys[i].Key, Value = data.Keys[i].Value });
            }
            for (int i = 0; i < data.Statistics.Count; i++)
            {
                copy.Statistics.Add(StatisticsValue.Duplicate(data.Statistics[i]));
            }
            for (int i = 0; i < data.Modes.Count; i++)
            {
                copy.Modes.Add(GameMode.Duplicate(data.Modes[i]));
            }


            return copy;
        }

        /// <summary>
        /// Local values win over System's. When System is null and the id is not local, the
        /// fallback line throws NullReferenceException.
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
            return this.System.Find(id);
        }

        /// <summary>
        /// The next finder up the chain: a mode's owner is its game, and a game's owner is System.
        /// </summary>
        public IStatisticsValueFinder GetOwner()
        {
            return this.System;
        }
    }
}
