/*
 * Static game helpers: screen size in world units for an orthographic main camera, and links
 * driven by Unity Remote Settings. Each link key (more games, end game, fan page) holds a JSON
 * object. Its id field opens a store page through StoreUtility and its url field opens in a
 * browser; id wins when both are present. The more-games link also records what it last opened in
 * PlayerPrefs, so the game can tell when the remote link has changed. Restore reports that it is
 * not supported.
 */
using UnityEngine;
using CyveTix.Game.Data;

namespace CyveTix.Game.Utility
{
    /// <summary>
    /// Game utility class that contains static methods.
    /// </summary>
    public static class GameUtility
    {
        /// <summary>
        /// Remote Settings keys holding the JSON for the more-games and end-game links.
        /// </summary>
        public const string moreLink = "MoreLink_android";
        public const string endLink = "EndGame_android";

        /// <summary>
        /// Set default settings
        /// </summary>
        public static void InitUnitySettings()
        {
            // Set default quality level
            QualitySettings.SetQualityLevel(1);
            // V-Sync count
            QualitySettings.vSyncCount = 0;
            // Anti aliasing
            QualitySettings.antiAliasing = 0;
            // Per-Pixel Lights
            QualitySettings.pixelLightCount = 0;
            // Application frame rate
            Application.targetFrameRate = 60;
        }

        /// <summary>
        /// Screen height in world points
        /// </summary>
        public static float ScreenWorldHeight
        {
            get {
                // orthographicSize is half the vertical view, so doubling it gives the full
                // height; this needs a main camera in orthographic mode.
                return Camera.main.orthographicSize * 2;
            }   
        }

        /// <summary>
        /// Screen width in world points
        /// </summary>
        public static float ScreenWorldWidth
        {
            get
            {
                // Scales the height by the pixel aspect: ortho size 5 on a 1080 by 1920 screen
                // gives 10 / 1920 * 1080 = 5.625.
                return ScreenWorldHeight / Screen.height * Screen.width;
            }            
        }

        /// <summary>
        /// Calculate ortho size for different screen aspect
        /// </summary>
        /// <param name="oHeight"></param>
        /// <param name="nHeight"></param>
        /// <param name="orthoSize"></param>
        public static float CalculateOrthoSize(float oHeight, float nHeight, float orthoSize)
        {
            // Scales orthoSize by oHeight / nHeight: heights 1920 and 1280 with size 5 give 1.5 *
            // 5 = 7.5.
            float ratio = oHeight / nHeight;
            return orthoSize * ratio;
        }

        /// <summary>
        /// Send game action
        /// </summary>
        /// <param name="name"></param>
        public static void SendGameAction(string name)
        {
        }

        public static void SendPurchaseAction(string item)
        {
        }

        private static string MoreGamesId
        {
            // Last more-games id or url opened through ShowMoreGames; it stays empty until one is
            // opened.
            get { return PlayerPrefs.GetString("MoreGamesId", ""); }
            set { PlayerPrefs.SetString("MoreGamesId", value); }
        }

        public static bool HasMoreGamesChanged()
        {
            // True when the remote id differs from the one last opened. This covers a newly
            // published link that was never opened, and a stored link after the remote one is
            // removed.
            return !string.Equals(GetMoreGamesId(), MoreGamesId);
        }

        /// <summary>
        /// Has more games link
        /// </summary>
        /// <returns></returns>
        public static bool HasMoreGames()
        {
            // True when the JSON has either an id or a url, which are the two fields ShowMoreGames
            // can open.
            if (RemoteSettings.HasKey(moreLink))
            {
                string more = RemoteSettings.GetString(moreLink);
                if (!string.IsNullOrEmpty(more))
                {
                    JSON data = new JSON(more);
                    bool hasID = data.HasField("id");
                    bool hasURL = data.HasField("url");
                    return hasID || hasURL;
                }
            }
            return false;
        }

        /// <summary>
        /// Get More games id
        /// </summary>
        /// <returns></returns>
        public static string GetMoreGamesId()
        {
            if (RemoteSettings.HasKey(moreLink))
            {
                string more = RemoteSettings.GetString(moreLink);
                if (!string.IsNullOrEmpty(more))
                {
                    JSON data = new JSON(more);
                    if (data.HasField("id"))
                    {
                        // id takes priority over url in the same order ShowMoreGames uses, so the
                        // value HasMoreGamesChanged compares matches the one stored.
                        return data.ToString("id");
                    }
                    else if (data.HasField("url"))
                    {
                        return data.ToString("url");
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Show more games
        /// </summary>
        public static void ShowMoreGames()
        {
            SendGameAction("MoreGames");
            if (RemoteSettings.HasKey(moreLink))
            {
                string more = RemoteSettings.GetString(moreLink);
                if (!string.IsNullOrEmpty(more))
                {
                    JSON data = new JSON(more);
                    if (data.HasField("id"))
                    {
                        // The value is stored before the store opens, so HasMoreGamesChanged turns
                        // false for this link.
                        MoreGamesId = data.ToString("id");
                        StoreUtility.OpenStore(data.ToString("id"));
                    }
                    else if (data.HasField("url"))
                    {
                        MoreGamesId = data.ToString("url");
                        Application.OpenURL(data.ToString("url"));
                    }
                }
            }
            else
            {
                // Only a missing key falls back to the developer page; a present but empty value,
                // or one without id or url, opens nothing.
                ShowAllGames();
            }
        }

        /// <summary>
        /// Show all games
        /// </summary>
        public static void ShowAllGames()
        {
            
            // Store values not listed here, such as Unknown, open nothing.
            switch(StoreUtility.SelectedStore)
            {
                case StoreUtility.Store.GooglePlay:
                StoreUtility.OpenDeveloperPage(StoreUtility.Store.GooglePlay, "GOOGLE_PLAY_DEVELOPER_ID");
                    break;
                case StoreUtility.Store.SamsungApps:
                StoreUtility.OpenDeveloperPage(StoreUtility.Store.SamsungApps, "SAMSUNG_APPS_DEVELOPER_ID");
                    break;
                case StoreUtility.Store.Amazon:
                StoreUtility.OpenDeveloperPage(StoreUtility.Store.Amazon, "AMAZON_DEVELOPER_ID");
                    break;
                case StoreUtility.Store.AppleStore:
                StoreUtility.OpenDeveloperPage(StoreUtility.Store.AppleStore, "APPLE_STORE_DEVELOPER_ID");
                    break;
                case StoreUtility.Store.Skillz:
                StoreUtility.OpenDeveloperPage(StoreUtility.Store.Skillz, "");
                    break;
            }            
        }

        /// <summary>
        /// Has end game link
        /// </summary>
        /// <returns></returns>
        public static bool HasEndGame()
        {
            if (RemoteSettings.HasKey(endLink))
            {
                string end = RemoteSettings.GetString(endLink);
                if (!string.IsNullOrEmpty(end))
                {
                    JSON data = new JSON(end);
                    bool hasID = data.HasField("id");
                    bool hasURL = data.HasField("url");
                    // Same id-or-url test as HasMoreGames, applied to the end-game key.
                    return hasID || hasURL;
                }
            }
            return false;
        }

        /// <summary>
        /// End game name
        /// </summary>
        /// <returns></returns>
        public static string GetEndGameName()
        {
            if (RemoteSettings.HasKey(endLink))
            {
                string end = RemoteSettings.GetString(endLink);
                if (!string.IsNullOrEmpty(end))
                {
                    JSON data = new JSON(end);
                    // A missing or empty name falls back to "More Games", as does a missing or
                    // empty link.
                    string name = data.HasField("name") ? data.ToString("name") : "";
                    if(!string.IsNullOrEmpty(name))
                    {
                        return name;
                    }
                }
            }
            return "More Games";
        }

        /// <summary>
        /// Show end game
        /// </summary>
        public static void ShowEndGame()
        {
            SendGameAction("EndGame");
            if (RemoteSettings.HasKey(endLink))
            {
                string end = RemoteSettings.GetString(endLink);
                if (!string.IsNullOrEmpty(end))
                {
                    JSON data = new JSON(end);
                    // Unlike ShowMoreGames, this records nothing and has no fallback when the key
                    // is absent.
                    if (data.HasField("id"))
                    {
                        StoreUtility.OpenStore(data.ToString("id"));
                    }
                    else if (data.HasField("url"))
                    {
                        Application.OpenURL(data.ToString("url"));
                    }
                }
            }
        }

        /// <summary>
        /// Has fan page link
        /// </summary>
        /// <returns></returns>
        public static bool HasFanPage()
        {
            if(RemoteSettings.HasKey("FanPage"))
            {
                string fpage = RemoteSettings.GetString("FanPage");
                if(!string.IsNullOrEmpty(fpage))
                {
                    JSON data = new JSON(fpage);
                    bool hasID = data.HasField("id");
                    bool hasURL = data.HasField("url");
                    return hasID || hasURL;
                }
            }
            return false;           
        }

        /// <summary>
        /// Show fan page
        /// </summary>
        public static void ShowFanPage()
        {
            SendGameAction("FanPage");
            if(RemoteSettings.HasKey("FanPage"))
            {
                JSON data = new JSON(RemoteSettings.GetString("FanPage"));
                // id is preferred over url when both are present.
                if(data.HasField("id"))
                {
                    StoreUtility.OpenStore(data.ToString("id"));
                }
                else if(data.HasField("url"))
                {
                    Application.OpenURL(data.ToString("url"));
                }
            }            
        }

        /// <summary>
        /// Purchase item
        /// </summary>
        public static void PurchaseItem(string itemId, System.Action<bool> callback = null)
        {                                
        }

        /// <summary>
        /// Is support restore
        /// </summary>
        public static bool IsRestoreSupported()
        {
            // Because restore is reported as unsupported, RestoreProducts below answers through
            // its callback with failure.
            return false;
        }

        /// <summary>
        /// Request restore purchase
        /// </summary>
        public static void RestoreProducts(System.Action<bool, string> callback = null)
        {            
            // A null callback is allowed, and the call then has no effect.
            if(callback != null) {
                callback(false, "Not supported!");
            }
        }        
    }    
}
