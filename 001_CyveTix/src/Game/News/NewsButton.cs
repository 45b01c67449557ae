/*
 * Shows one news link's name. When pressed, it opens the store page if the link has an app id,
 * otherwise it opens the link's URL. Setup must be called before OpenLink.
 */
using UnityEngine;
using TMPro;
using CyveTix.Game.Utility;

namespace CyveTix.Game.News
{
    public class NewsButton : MonoBehaviour
    {
        public TextMeshProUGUI mTextName;
        NewsLink newsLink;

        public void Setup(NewsLink link)
        {
            newsLink = link;
            mTextName.text = link.Name;
        }

        public void OpenLink()
        {
            if (!string.IsNullOrEmpty(newsLink.AppId))
                StoreUtility.OpenStore(newsLink.AppId);
            else
                StoreUtility.OpenLink(newsLink.Url);
        }
    }
}
