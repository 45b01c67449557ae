/*
 * Reads a per-store version window and update id from the Remote Settings key version_game and
 * checks the running Application.version against it. Versions are turned into integers so they
 * compare numerically. GetVersion fills static min, max and id fields that IsSupportedVersion and
 * OpenUpdateLink read, so it must run first; CheckUpdate and CorrectVersion call it themselves.
 * When an id is present and the running version falls outside the window, CheckUpdate sends the
 * player to that store page.
 */
using UnityEngine;
using System;
using RemoteConfig = UnityEngine.RemoteSettings;
using CyveTix.Game.Data;
using CyveTix.Game.Utility;

namespace CyveTix.Game.Version
{
    public static class VersionManager
    {
        public enum VersionCompare
        {
            Older = 0,
            OlderOrEqual,
            Equal,
            Newer,
            NewerOrEqual
        }

        // Key and defaults
        private const string versionKey = "version_game";
        private static int version_min = 0;
        /// <summary>
        /// 10000000 is how version "10" encodes, so by default versions up to 10.0 pass.
        /// </summary>
        private static int version_max = 10000000;
        private static string id = "";

        // Has valid id
        public static bool HasId
        {
            get
            {
                return string.IsNullOrEmpty(id) == false;
            }
        }

        // Store 
        private static StoreUtility.Store store;

        // Current version of game
        private static string Version
        {
            get
            {
                return Application.version;
            }
        }


        public static int BuildNumber
        {
            get
            {
                // Returns -1 when no build number has been stored.
                return PlayerPrefs.GetInt("build_number", -1);
            }
        }

        // Convert version string to integer, two digits for each part after the first
        private static int VersionStringToInt(string version)
        {          
            int value = 0;
            string[] parts = version.Split('.');
            // Example: "1.2.3" becomes 1000000 + 20000 + 300 = 1020300. Order holds only while
            // later parts stay below 100, a fifth part is multiplied by zero, and a non-numeric
            // part makes int.Parse throw.
            int scale = 1000000;
            for(int i = 0; i < parts.Length; i ++)
            {
                value += scale * int.Parse(parts[i]);
                scale = scale / 100;
            }           
            return value;
        }

        // Compare version of game
        public static bool CompareGameVersion(string version, VersionCompare compare)
        {
            int value = VersionStringToInt(Version);
            int target = VersionStringToInt(version);

            // Older means the running version is lower than the argument.
            switch(compare)
            {
                case VersionCompare.Older:
                    return value < target;
                case VersionCompare.OlderOrEqual:
                    return value <= target;
                case VersionCompare.Equal:
                    return value == target;
                case VersionCompare.Newer:
                    return value > target;
                case VersionCompare.NewerOrEqual:
                    return value >= target;
            }
            return false;
        }

        public static void GetVersion()
        {          
            if(!string.IsNullOrEmpty(versionKey) && RemoteConfig.HasKey(versionKey))
            {                
                string version = RemoteConfig.GetString(versionKey);
                if(!string.IsNullOrEmpty(version))
                {                    
                    JSON json = new JSON(version);
                    if(json.HasField("versions"))
                    {
                        JSON[] versions = json.ToArray<JSON>("versions");
                        foreach(JSON ver in versions)
                        {                            
                            // Entries without a store count as Unknown, and Enum.Parse throws for
                            // a name that matches no Store value.
                            store = (ver.HasField("store")) ? (StoreUtility.Store)Enum.Parse(typeof(StoreUtility.Store), ver.ToString("store")) : StoreUtility.Store.Unknown;
                            // The first entry for the selected store wins; if none matches, the
                            // earlier min, max and id stay in place.
                            if (store == StoreUtility.SelectedStore)
                            {                             
                                version_min = (ver.HasField("version_min")) ? VersionStringToInt(ver.ToString("version_min")) : 0;
                                version_max = (ver.HasField("version_max")) ? VersionStringToInt(ver.ToString("version_max")) : 10000000;
                                id = (ver.HasField("id")) ? ver.ToString("id") : "";
                                break;
                            }
                        }
                    }
                }
            }            
        }

        // Open update link
        public static void OpenUpdateLink()
        {
            if(IsSupportedVersion() == false && HasId)
            {
                StoreUtility.OpenStore(id);
            }
        }

        // Check update
        public static void CheckUpdate()
        {
            GetVersion();
            // OpenUpdateLink repeats this check before opening the store.
            if(HasId && IsSupportedVersion() == false)
            {
                OpenUpdateLink();
            }
        }

        private static bool IsSupportedVersion()
        {
            int ver = VersionStringToInt(UnityEngine.Application.version);
            
            Debug.Log("version: " + ver);
            Debug.Log("version min: " + version_min);
            Debug.Log("version max: " + version_max);
            // Both bounds are inclusive.
            return ver >= version_min && ver <= version_max;      
        }

        public static bool CorrectVersion 
        {
            get
            {
                // Each read fetches the remote values again; with no id, every version counts as
                // correct.
                GetVersion();
                return (HasId) ? IsSupportedVersion() : true;
            }
        }
    }
}
