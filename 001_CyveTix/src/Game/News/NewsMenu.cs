/*
 * Builds the news screen. On Start it makes one panel per news item, newest first, and adds a
 * button per link. It then records the view time, so NewsService counts no item as new until one
 * dated later arrives. Close loads the scene saved by NewsService.ShowNews.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CyveTix.Game.News
{
    public class NewsMenu : MonoBehaviour
    {
        public Transform newsContent;
        public NewsPanel newsPrefab;

        List<NewsItem> items;
        void Start()
        {
            CreateNewsItems();
            NewsService.Instance.UpdateViewDate();
        }

        void CreateNewsItems()
        {
            items = new List<NewsItem>(NewsService.GetNewsItems());

            for (int i = 0; i < items.Count; i++)
            {
                NewsPanel panel = Instantiate(newsPrefab, newsContent);

                panel.Title = items[i].Title;
                panel.Story = items[i].Story;
                // The en-US culture keeps English month names whatever the device locale.
                panel.Date = items[i].Date.ToString("dd MMM yyyy", new CultureInfo("en-US"));
                for (int j = 0; j < items[i].Links.Count; j++)
                {
                    panel.AddButton(items[i].Links[j]);
                }
            }
        }

        public void Close()
        {
            NewsService.GoBack();
        }
    }
}
