/*
 * Keeps the app-wide list of news items in one instance that survives scene loads. Items are
 * parsed from a bundled TextAsset in Awake. They are also parsed from the RemoteSettings "news"
 * string in Start, on every RemoteSettings update and on every GetNewsItems call, and each parse
 * that finds a news field replaces the list. Entries are filtered on id, store and app version.
 * The time of the last news view is kept in PlayerPrefs, and NewNewsCount counts items dated after
 * it. ShowNews and GoBack switch to the news scene and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

using CyveTix.Game.Data;
using CyveTix.Game.Utility;
using TMPro;

namespace CyveTix.Game.News
{
    public class NewsService : MonoBehaviour
    {
        public static NewsService Instance { get; private set; }
        public TextAsset exsample;
        int curr
        {
            get
            {
                return PlayerPrefs.GetInt("news_curr", 0);
            }
            set
            {
                PlayerPrefs.SetInt("news_curr", value);
            }
        }

        /// <summary>
        /// Stored as a tick count string. The default "0" gives DateTime.MinValue, so before the
        /// first view every item whose date parsed counts as new.
        /// </summary>
        public DateTime LastNewsTime
        {
            get
            {
                return new DateTime(long.Parse(PlayerPrefs.GetString("news_time", "0")));
            }
            set
            {
                PlayerPrefs.SetString("news_time", value.Ticks.ToString());
            }
        }

        public static bool HasNewNews
        {
            get
            {
                return NewNewsCount > 0;
            }
        }

        public void UpdateViewDate()
        {
            LastNewsTime = DateTime.Now;
        }

        /// <summary>
        /// Compares each item's Date with LastNewsTime, reading PlayerPrefs once per item. An item
        /// whose date did not parse has the default Date and is never counted, because nothing is
        /// earlier than MinValue. Returns 0 when no instance exists.
        /// </summary>
        public static int NewNewsCount
        {
            get
            {
                if (Instance != null)
                {
                    int count = 0;
                    foreach (NewsItem item in Instance.newsItems)
                    {
                          if (item.Date > Instance.LastNewsTime)
                          {
                              count += 1;
                          }
                    }

                    return count;
                }

                return 0;
            }
        }

        /// <summary>
        /// The first instance wins. Later copies, such as one in a scene that is loaded again, are
        /// destroyed at once, so Instance stays the one kept by DontDestroyOnLoad.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                if (exsample != null)
                {
                    FromJsonString(exsample.text);
                }
                DontDestroyOnLoad(this.gameObject);
            }
            else
            {
                DestroyImmediate(this.gameObject);
            }
        }

        string backToScene;
        /// <summary>
        /// Remembers the scene to return to before switching, so GoBack can load it.
        /// </summary>
        void _ShowNews(string back)
        {
            backToScene = back;
            SceneManager.LoadScene("newsScene");
        }

        public static void ShowNews(string back)
        {
            if (Instance != null)
            {
                Instance._ShowNews(back);
            }
        }

        void _GoBack()
        {
            SceneManager.LoadScene(backToScene);
        }

        public static void GoBack()
        {
            if (Instance != null)
            {
                Instance._GoBack();
            }
        }

        /// <summary>
        /// Subscribes to RemoteSettings.Updated, so later remote changes replace the list.
        /// </summary>
        void Start()
        {
            GetNews();

            RemoteSettings.Updated += RemoteSettings_Updated;
        }

        public const string news_key = "news";

        List<NewsItem> newsItems = new List<NewsItem>();

        /// <summary>
        /// Compares b to a, so later dates sort ahead of earlier ones.
        /// </summary>
        private int SortByDate(NewsItem a, NewsItem b)
        {
            return b.Date.CompareTo(a.Date);
        }

        /// <summary>
        /// Refreshes from RemoteSettings first, then sorts a copy, so newsItems itself keeps its
        /// parse order.
        /// </summary>
        NewsItem[] _GetNewsItems()
        {
            GetNews();

            List<NewsItem> items = new List<NewsItem>();
            items.AddRange(newsItems);

            items.Sort(SortByDate);


            return items.ToArray();
        }

        public static NewsItem[] GetNewsItems()
        {
            if (Instance != null)
            {
                return Instance._GetNewsItems();
            }

            // Returns an empty array, not null, when no instance exists.
            return new NewsItem[0];
        }

        private void RemoteSettings_Updated()
        {
            GetNews();
        }

        /// <summary>
        /// Does nothing when RemoteSettings has no news key, so the list from the last parse stays.
        /// </summary>
        void GetNews()
        {
            if (RemoteSettings.HasKey(news_key))
            {
                string content = RemoteSettings.GetString(news_key);
                FromJsonString(content);
            }
        }

        /// <summary>
        /// Version strings must parse, with 2 to 4 parts. An empty min or max, which is the
        /// default, leaves that side of the range open. Commas in the app version become dots, so
        /// "1,2,0" reads as 1.2.0.
        /// </summary>
        private bool IsValidVersion(string min, string max)
        {
            // new System.Version throws on a string that does not parse. That exception leaves
            // FromJson partway, with only the items added before it in the list.
            string AppVersion = Application.version.Replace(',', '.');
            Debug.Log("NewsService.IsValidVersion Application.version: " + AppVersion);
            var _min = string.IsNullOrEmpty(min) ? null : new System.Version(min);
            var _max = string.IsNullOrEmpty(max) ? null : new System.Version(max);
            var app = new System.Version(AppVersion);

            // Both bounds are inclusive: with min "1.2" and max "1.4", app "1.3" passes and "1.5"
            // does not. A missing part ranks below zero, so app 1.4.0 is above a max of "1.4".
            return ((_min == null || app >= _min) && (_max == null || app <= _max));
        }

        private bool IsValidDate(DateTime date)
        {
            return DateTime.Now >= date;
        }

        private void FromJsonString(string json)
        {
            FromJson(new JSON(json));
        }

        private void FromJson(JSON json)
        {
            if (json.HasField(news_key))
            {
                // The list is cleared only when the news field exists, so input without it keeps
                // the current items.
                newsItems.Clear();
                Debug.Log("FromJson: news");

                JSON[] array = json.ToArray<JSON>(news_key);
                if (array != null)
                {
                    foreach (JSON item in array)
                    {
                        // Entries without a non-empty id are skipped.
                        string NewsId = (item.HasField("id")) ? item.ToString("id") : "";
                        if (!string.IsNullOrEmpty(NewsId))
                        {
                            // An entry with no store field is treated as store "None" and kept. An
                            // entry with a store is kept only if StoreUtility.IsInstallerStore
                            // accepts it.
                            StoreUtility.Store store = StoreUtility.StringToStore((item.HasField("store")) ? item.ToString("store") : "None");

                            if (StoreUtility.IsInstallerStore(store) || store == StoreUtility.Store.None)
                            {
                                NewsItem news = new NewsItem()
                                {
                                    NewsId = NewsId,
                                    Title = (item.HasField("title")) ? item.ToString("title") : "",
                                    Story = (item.HasField("story")) ? item.ToString("story") : "",
                                    VersionMin = (item.HasField("version_min")) ? item.ToString("version_min") : "",
                                    VersionMax = (item.HasField("version_max")) ? item.ToString("version_max") : "",
                                };

                                Debug.Log("id: " + news.NewsId);
                                Debug.Log("title: " + news.Title);
                                Debug.Log("story: " + news.Story);
                                Debug.Log("version_min: " + news.VersionMin);
                                Debug.Log("version_max: " + news.VersionMax);

                                DateTime date = DateTime.Today;

                                // news.Date is set only when the field parses as a two-digit day,
                                // two-digit month and four-digit year joined by dashes. Otherwise
                                // Date keeps its default, and the item never counts as new.
                                if (item.HasField("date"))
                                {
                                    date = DateTime.Now + TimeSpan.FromDays(100);
                                    if (DateTime.TryParseExact(item.ToString("date"), "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                                    {
                                        news.Date = date;
                                    }
                                }

                                if (item.HasField("links"))
                                {
                                    JSON[] linkArray = item.ToArray<JSON>("links");

                                    foreach (JSON link in linkArray)
                                    {
                                        NewsLink newsLink = new NewsLink()
                                        {
                                            Name = (link.HasField("name")) ? link.ToString("name") : "",
                                            Store = (link.HasField("store")) ? link.ToString("store") : "",
                                            AppId = (link.HasField("id")) ? link.ToString("id") : "",
                                            Url = (link.HasField("url")) ? link.ToString("url") : ""
                                        };

                                        // A link is kept only when its own store passes
                                        // IsInstallerStore. The entry's store check above does not
                                        // carry over to links.
                                        if (StoreUtility.IsInstallerStore(StoreUtility.StringToStore(newsLink.Store)))
                                        {
                                            Debug.Log("Add link: " + newsLink.Name);
                                            news.Links.Add(newsLink);
                                        }
                                    }
                                }

                                Debug.Log(StoreUtility.StoreToString(StoreUtility.Store.GooglePlay));
                                Debug.Log(StoreUtility.StoreToString(StoreUtility.Store.AppleStore));


                                if (IsValidVersion(news.VersionMin, news.VersionMax))
                                {
                                    newsItems.Add(news);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
