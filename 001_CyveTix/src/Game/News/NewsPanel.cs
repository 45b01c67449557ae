/*
 * View for one news entry. Title, Story and Date are write-only setters that push text straight
 * into their labels. AddButton instantiates a copy of the newsButton prefab under buttons for each
 * link and hands it that link.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

using CyveTix.Game.Data;
using CyveTix.Game.Utility;

namespace CyveTix.Game.News
{
    public class NewsPanel : MonoBehaviour
    {
        public TextMeshProUGUI mTextTitle;
        public TextMeshProUGUI mTextDate;
        public TextMeshProUGUI mTextStory;
        public Transform buttons;

        public NewsButton newsButton;

        public string Title
        {
            set
            {
                mTextTitle.text = value;
            }
        }

        public string Story
        {
            set
            {
                mTextStory.text = value;
            }
        }

        public string Date
        {
            set
            {
                mTextDate.text = value;
            }
        }

        public void AddButton(NewsLink link)
        {
            Debug.Log("AddButton: "+link.Name);
            NewsButton button = Instantiate(newsButton, buttons);
            button.Setup(link);
        }
    }
}
