/*
 * Reads cross-promotion data from Unity Remote Settings under a key chosen by the selected store.
 * Its "promos" array becomes link items and its "ads" array becomes ad entries, both held in
 * static lists. Init loads once, re-reads whenever Remote Settings refresh and then raises Updated
 * so buttons can redraw. ShowAd takes the next ad in rotation and shows it in a named dialog only
 * after that ad's wait has passed since the last ad was shown. The shown time and the rotation
 * position are kept in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CyveTix.Game.Data;
using CyveTix.Game.Utility;
using CyveTix.Game.UI;
using UnityEngine.Events;

namespace CyveTix.Game.CrossPromotion
{
	public class CrossPromoItem
	{
		public string Name;
		public string Id;
		public string Url;
	}
	
	public class CrossAdItem
	{
		public string Id;
		public bool active;
		public int time;
		public string text;
		public int index;
	}
	
	public static class CrossPromo
	{
		private static List<CrossPromoItem> items = new List<CrossPromoItem>();
		private static List<CrossAdItem> adItems = new List<CrossAdItem>();
		private static bool initialized = false;
		
		/// <summary>
		/// Position in adItems (the filtered list) of the last ad shown; -1 before any ad has been
		/// shown.
		/// </summary>
		private static int LastAdIndex
		{
			get { return PlayerPrefs.GetInt("CrossPromoAdIndex",-1); }
			set { PlayerPrefs.SetInt("CrossPromoAdIndex",value); }
		}
		
		public static event CrossPromoUpdated Updated;
		
		/// <summary>
		/// The flag stops repeated calls from subscribing to RemoteSettings.Updated more than once.
		/// </summary>
		public static void Init()
		{
			if (!initialized)
			{
				initialized = true;
				GetLinks();
				RemoteSettings.Updated += RemoteSettings_Updated;
			}			
		}

		private static void RemoteSettings_Updated()
		{
			GetLinks();
			if (Updated != null)
			{
				Updated();
			}
		}
		/// <summary>
		/// Skillz builds use the Android key. The editor and any store not listed fall back to the
		/// iOS key.
		/// </summary>
		private static string GetStoreCrossPromoKey()
		{
			switch (StoreUtility.SelectedStore)
			{
				case StoreUtility.Store.AppleStore:
				{
					return "CrossLinks_ios";
				}
				
				case StoreUtility.Store.GooglePlay:
				{
					return "CrossLinks_google";
				}
				
				case StoreUtility.Store.Skillz:
				{
					return "CrossLinks_android";	
				}
				
				case StoreUtility.Store.SamsungApps:
				{
					return "CrossLinks_samsung";
				}
				
				case StoreUtility.Store.Amazon:
				{
					return "CrossLinks_amazon";
				}
				case StoreUtility.Store.Editor:
				{
					return "CrossLinks_ios";
				}
				default:
				{
					return "CrossLinks_ios";
				}
			}
		}
		
		/// <summary>
		/// Stored as DateTime.ToBinary text. With nothing stored it reports twenty days ago, which
		/// is longer than the longest allowed wait of seven days, so the first ad can show at once.
		/// </summary>
		public static DateTime AdTime
		{
			get 
			{
				string s = PlayerPrefs.GetString("PromoAdTime","");
				if (string.IsNullOrEmpty(s))
				{
					DateTime d = DateTime.Now;
					d = d.AddDays(-20);
					s = d.ToBinary().ToString();
				}				
				return DateTime.FromBinary(long.Parse(s));
			}
			set { PlayerPrefs.SetString("PromoAdTime",value.ToBinary().ToString()); }
		}

		public static int Count
		{
			get { return items.Count; }
		}
		
		public static CrossPromoItem GetItem(int index)
		{
			if (index<0 || index>=items.Count)
			{
				return null;
			}
			return items[index];
		}

		/// <summary>
		/// Only checks that a "promos" field exists, so an empty array still counts.
		/// </summary>
		public static bool HasLinks()
		{
			string key = GetStoreCrossPromoKey();
			if (!string.IsNullOrEmpty(key))
			{
				if (RemoteSettings.HasKey(key))
				{
					string content = RemoteSettings.GetString(key);
					if (!string.IsNullOrEmpty(content))
					{
						return new JSON(content).HasField("promos");
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// When the key is missing or its text is empty, nothing is cleared and the earlier lists
		/// stay.
		/// </summary>
		public static void GetLinks()
		{
			Debug.Log("CrossPromo.GetLinks() - for store: "+StoreUtility.SelectedStore);
			string key = GetStoreCrossPromoKey();
			if (!string.IsNullOrEmpty(key))
			{
				if (RemoteSettings.HasKey(key))
				{
					string content = RemoteSettings.GetString(key);
					if (!string.IsNullOrEmpty(content))
					{
						GetPromos(new JSON(content));
						GetAds(new JSON(content));
					}
				}
			}
		}
		
		/// <summary>
		/// Without a "promos" field the old items stay. An entry is kept only if it has an id or a
		/// url, and any parsing exception empties the list.
		/// </summary>
		private static void GetPromos(JSON js)
		{
			if (js.HasField("promos"))
			{
				try
				{
					items.Clear();
					JSON[] links = js.ToArray<JSON>("promos");
					foreach (JSON cp in links)
					{
						string name = cp.HasField("name")?cp.ToString("name"):"";
						string id = cp.HasField("id")?cp.ToString("id"):"";
						string url = cp.HasField("url")?cp.ToString("url"):"";
						if (!string.IsNullOrEmpty(id) || !string.IsNullOrEmpty(url))
						{
							Debug.Log("CrossPromo:GetLinks() - name: "+name+" id: "+id);
							items.Add(new CrossPromoItem {Name = name,Id = id,Url = url});
						}
					}
					
				}catch
				{
					items.Clear();
				}
			}
		}
		
		/// <summary>
		/// adItems is emptied before parsing. A parsing exception is swallowed, so the ads read
		/// before it stay in the list.
		/// </summary>
		private static void GetAds(JSON js)
		{
			adItems.Clear();
			if (js.HasField("ads"))
			{
				try
				{
					JSON[] links = js.ToArray<JSON>("ads");
					for (int i=0; i<links.Length; i++)
					{
						JSON cp = links[i];
						string id = cp.HasField("id")?cp.ToString("id"):"";
						bool active = cp.HasField("use")?cp.ToBoolean("use"):false;
						string txt = cp.HasField("text")?cp.ToString("text"):"download";
						// The defaults are 48 hours between ads and the text "download". Only
						// entries with "use" true and an id are kept. index holds the position in
						// the raw JSON array, by which the sprite and OpenAdStore(int) find the ad.
						int time = cp.HasField("time")?cp.ToInt("time"):48;
						if (!string.IsNullOrEmpty(id) && active)
						{
							adItems.Add(new CrossAdItem {Id = id, active=active, text=txt,time=time,index=i});
						}
					}
					
				}catch
				{
					
				}
			}
		}
		
		/// <summary>
		/// Example: with 3 ads and LastAdIndex 2, ai is 3 and wraps to 0. With no ads ai ends at 0
		/// and the range check skips everything. Nothing shows while a dialog of this name is
		/// already active.
		/// </summary>
		public static void ShowAd(string name,UnityAction action)
		{
			int ai = LastAdIndex+1;
			if (ai<0) ai=0;
			if (ai>adItems.Count-1) ai=0;
			if (ai>=0 && ai<adItems.Count)
			{
				CrossAdItem ad = adItems[ai];
				
				if (!UISimpleDialogGroup.Instance.IsActiveDialog(name))
				{
					TimeSpan ts = DateTime.Now - AdTime;
					// The ad's wait is clamped to 1–168 hours, so a "time" of 0 still waits one
					// hour.
					TimeSpan timeout = TimeSpan.FromHours(Mathf.Clamp(ad.time,1,24*7));
					
					if (ts>timeout)
					{
						Dictionary<string,object> data = new Dictionary<string, object>();
						data.Add("text",ad.text);
						// The dialog receives the ad's raw JSON index, not its position ai.
						data.Add("image",ad.index);
						// The timestamp and the rotation index move on only when the dialog
						// invokes this callback.
						UISimpleDialogGroup.Instance.Show(name,data,()=> {
							AdTime = DateTime.Now;
							LastAdIndex = ai;
						});	
					}
				}
			
			}
		}
	
		/// <summary>
		/// A store id takes precedence over a url. An item with neither does nothing.
		/// </summary>
		public static void OpenPromotionLink(CrossPromoItem item)
		{
			if (item!=null)
			{
				if (!string.IsNullOrEmpty(item.Id))
				{
					StoreUtility.OpenStore(item.Id);
				}
				else
					if (!string.IsNullOrEmpty(item.Url))
					{
						StoreUtility.OpenLink(item.Url);
					}
			}
		}
		
		/// <summary>
		/// Opens the store for the last ad ShowAd recorded, looked up by its position in adItems.
		/// </summary>
		public static void OpenAdStore()
		{
			if (LastAdIndex>=0 && LastAdIndex<adItems.Count)
			{
				StoreUtility.OpenStore(adItems[LastAdIndex].Id);
			}
		}		
		
		/// <summary>
		/// index is the ad's raw JSON index, as CrossPromoPanel receives it; skipped entries open nothing.
		/// </summary>
		public static void OpenAdStore(int index)
		{
			foreach (CrossAdItem ad in adItems)
			{
				if (ad.index==index)
				{
					StoreUtility.OpenStore(ad.Id);
				}
			}
		}		
	}
}
