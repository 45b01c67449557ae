/*
 * Works out which app store installed the app from Application.installerName, caches that store,
 * and builds store-specific page links from an app or developer id. SelectedStore resolves only
 * once, because GetInstallerStore never returns None and the first result is kept for the rest of
 * the session.
 */
using UnityEngine;
using System;

namespace CyveTix.Game.Utility
{
    public static class StoreUtility
    {
        public enum Store
        {
            None,
            Amazon,
            AppleStore,
            GooglePlay,
            SamsungApps,
            Skillz,
            Editor,
            Unknown
        }

        static Store m_selectedStore;

        public static Store SelectedStore
        {
            get
            {
                // None is the default value, so it marks the store as not yet resolved.
                if (m_selectedStore == Store.None)
                {
                    m_selectedStore = GetInstallerStore();
                }
                
                return m_selectedStore;
            }
        }
        

        /// <summary>
        /// Gives the enum member name, so Store.GooglePlay becomes GooglePlay, which StringToStore
        /// parses back.
        /// </summary>
        public static string StoreToString(Store store)
        {
            return store.ToString();
        }
        
        public static Store StringToStore(string store)
        {
            Store result = Store.Unknown;
            
            // Enum.TryParse is case-sensitive here and also accepts numeric text, so "3" gives
            // GooglePlay; null or unmatched text falls through to Unknown.
            if(Enum.TryParse<Store>(store, out result))
            {
                return result;
            }
            
            return Store.Unknown;
        }

		public static bool IsInstallerStore(Store store)
		{
			// Compares against the cached store, resolving it on first use.
			return store == SelectedStore;
		}

		public static Store GetInstallerStore()
		{
            UnityEngine.Debug.Log("StoreUtility.GetInstallerStore() - store: " + Application.installerName);

            // A null installer name becomes empty and, matching no substring, resolves to Skillz.
            string installerName = (Application.installerName != null) ? Application.installerName : "";
			installerName = installerName.ToLower();
			
			// Checks run in order and the first substring match wins; any name matching none of
			// them maps to Skillz.
			if (installerName.Contains("vending"))
			{
				return Store.GooglePlay;
			}
			else if (installerName.Contains("amazon"))
			{
				return Store.Amazon;
			}
			else if (installerName.Contains("samsungapps"))
			{
				return Store.SamsungApps;
			}
			else if (installerName.Contains("samsung"))
			{
				return Store.SamsungApps;
			}
			else if (installerName.Contains("galaxy"))
			{
				return Store.SamsungApps;
			}
			else
			{
				return Store.Skillz;
			}
		}
        

		public static string GetStoreUrl(Store store, string appId)
		{
			// None and Unknown leave this empty, and OpenLink then ignores it.
			string url = "";
			
			switch (store)
			{
				case Store.None:
					Debug.LogError("StoreUtility store not selected!");
					break;
					
				case Store.Amazon:
					url = "amzn://apps/android?p=" + appId;
					break;
					
				case Store.AppleStore:
				// Editor shares the AppleStore link format.
				case Store.Editor:
					url = "itms-apps://itunes.apple.com/app/id" + appId + "?mt=8";
					break;
					
				case Store.GooglePlay:
					url = "market://details?id=" + appId;
					break;
					
				case Store.SamsungApps:
					url = "samsungapps://ProductDetail/" + appId;
					break;
                    
                case Store.Skillz:
					url = "http://games.skillz.com/game/" + appId;
					break;                    
			}
			
			return url;
		}

		public static void OpenStore(Store store, string appId)
		{
            // A null or empty appId opens nothing.
            if (string.IsNullOrEmpty(appId) == false)
            {
                OpenLink(GetStoreUrl(store, appId));
            }
		}

		public static void OpenStore(string appId)
		{
            // Uses the installer-detected store, resolving it on the first call.
            OpenStore(SelectedStore, appId);
		}

		public static void OpenLink(string url)
		{
            if(string.IsNullOrEmpty(url) == false)
            Application.OpenURL(url);
		}

		public static void OpenDeveloperPage(Store store, string devId)
		{
			// None and Unknown keep this null.
			string url = null;
			
			switch (store)
			{
				case Store.None:
					Debug.LogError("StoreUtility store not selected!");
					break;
					
				case Store.AppleStore:
				// Editor shares the AppleStore developer link format.
				case Store.Editor:
					url = "itms-apps://itunes.apple.com/developer/id" + devId;
					break;
					
				case Store.GooglePlay:
					url = "market://dev?id=" + devId;
					break;
					
				case Store.Amazon:
					url = "amzn://apps/android?asin=" + devId + "&showAll=1";
					break;
					
				case Store.SamsungApps:
					url = "http://apps.samsung.com/appquery/sellerProductList.as?SellerID=" + devId;
					break;
                
                case Store.Skillz:
					url = "http://www.studio.example";
					break;
			}
			
			Application.OpenURL(url);
		}
	}
}
