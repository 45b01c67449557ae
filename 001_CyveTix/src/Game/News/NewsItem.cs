/*
 * Plain data for one news entry and its links, filled in by NewsService from JSON. Date stays at
 * its default DateTime value when the entry has no date that parses. Links starts as an empty
 * list, so links can be added directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using CyveTix.Game.Data;
using CyveTix.Game.Utility;
using TMPro;

namespace CyveTix.Game.News
{
    public class NewsItem
    {
        public DateTime Date
        {
            get;set;
        }

        public string NewsId
        {
            get;set;
        }

        public string Title
        {
            get; set;
        }

        public string Story
        {
            get;set;
        }

        public string VersionMin
        {
            get;set;
        }

        public string VersionMax
        {
            get;set;
        }

        public List<NewsLink> Links = new List<NewsLink>();
    }

    public class NewsLink
    {
        public string Name
        {
            get;set;
        }

        public string Store
        {
            get;set;
        }

        public string AppId
        {
            get;set;
        }

        public string Url
        {
            get;set;
        }
    }
}
