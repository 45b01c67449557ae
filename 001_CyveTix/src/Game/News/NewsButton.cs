using UnityEngine;
using TMPro;

namespace CyveTix.Game.News
{
    /// <summary>
    /// One link button in a news panel. It shows the link's name.
    /// </summary>
    public class NewsButton : MonoBehaviour
    {
        public TextMeshProUGUI mTextName;
        NewsLink newsLink;

        public void Setup(NewsLink link)
        {
            newsLink = link;
            mTextName.text = link.Name;
        }

        /// <summary>
        /// Has no body, so pressing the button does nothing.
        /// </summary>
        public void OpenLink()
        {

        }
    }
}
