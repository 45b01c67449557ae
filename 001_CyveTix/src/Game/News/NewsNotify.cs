/*
 * Polls NewsService once a second for the number of news items dated after the last view. It shows
 * the icon with that number when it is above zero and hides the icon otherwise. ShowNews opens the
 * news scene, which later returns to menuName.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CyveTix.Game.News
{
    public class NewsNotify : MonoBehaviour
    {
        public string menuName;
        public Image notifyIcon;
        public TextMeshProUGUI textCount;

        void Start()
        {
            StartCoroutine(UpdateState());
        }

        public void ShowNews()
        {
            NewsService.ShowNews(menuName);
        }

        IEnumerator UpdateState()
        {
            while(true)
            {
                if (NewsService.NewNewsCount > 0)
                {
                    notifyIcon.gameObject.SetActive(true);
                    textCount.text = NewsService.NewNewsCount.ToString();
                }
                else
                {
                    notifyIcon.gameObject.SetActive(false);
                }

                yield return new WaitForSeconds(1f);
            }
        }
    }
}
