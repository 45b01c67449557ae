/*
 * Drives a button that cycles through the cross-promotion links, showing one game name at a time
 * with an "n/total" counter. The position is kept in PlayerPrefs. It advances every ten seconds
 * and on Next, and the button refreshes when CrossPromo reports new remote data.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using CyveTix.Game.Data;
using CyveTix.Game.Utility;

namespace CyveTix.Game.CrossPromotion
{
	public class CrossPromoButton : MonoBehaviour
	{
		public TextMeshProUGUI textGameName;
		public TextMeshProUGUI textCounter;
		public GameObject buttonCounter;

		private CrossPromoItem currPromo;

		public bool NameActive
		{
			get { return textGameName.gameObject.activeSelf; }
			set { textGameName.gameObject.SetActive(value); }
		}

		public string GameName 
		{
			get { return textGameName.text; }
			set { textGameName.text = value; }
		}

		private int PromoIndex
		{
			get { return PlayerPrefs.GetInt("PromoIndex", 0); }
			set { PlayerPrefs.SetInt("PromoIndex", value); }
		}

		/// <summary>
		/// The first rotation runs after half a second, then every ten seconds.
		/// </summary>
		void Awake()
		{
			NameActive = false;
			UpdateCounter();
			InvokeRepeating("UpdatePromo", 0.5f, 10.0f);
		}

		private void OnEnable()
		{
			CrossPromo.Updated += CrossPromo_Updated;
		}

		private void OnDisable()
		{
			CrossPromo.Updated -= CrossPromo_Updated;
		}

		/// <summary>
		/// Advances at once and restarts the timer, so the next automatic step comes a full ten
		/// seconds later. With one item or none nothing changes.
		/// </summary>
		public void Next()
		{
			if (CrossPromo.Count > 1)
			{
				UpdatePromo();
				CancelInvoke("UpdatePromo");
				InvokeRepeating("UpdatePromo", 10.0f, 10.0f);
			}
		}

		private void UpdateCounter()
		{
			if (buttonCounter != null)
			{
				buttonCounter.SetActive(CrossPromo.Count > 0);
			}
			if (textCounter != null)
			{
				if (CrossPromo.Count>0)
				{
					textCounter.text = (PromoIndex+1).ToString() + "/" + CrossPromo.Count.ToString();				
				}else
				{
					textCounter.text = "1/1";
				}
			}
		}

		private void UpdatePromoText()
		{
			currPromo = CrossPromo.GetItem(PromoIndex);
			if (currPromo != null)
			{
				if (string.IsNullOrEmpty(currPromo.Name))
				{
					NameActive = false;
				}else
				{
					NameActive = true;
					GameName = currPromo.Name;
				}
			}
		}

		private void CrossPromo_Updated()
		{
			UpdatePromo();
		}

		/// <summary>
		/// With no current promotion it falls back to the general more-games link.
		/// </summary>
		public void ShowMoreGames()
		{
			if (currPromo!=null)
			{
				CrossPromo.OpenPromotionLink(currPromo);
			}
			else
			{
				GameUtility.ShowMoreGames();
			}
		}

		/// <summary>
		/// The stored index is wrapped first, because the list can shrink after a remote update;
		/// then that item is shown and the index advanced for the next call. Example: 3 items with
		/// 5 stored gives 2, counter "3/3", item 2 shown, then 0 stored.
		/// </summary>
		private void UpdatePromo()
		{
			if (CrossPromo.Count > 0)
			{
				PromoIndex %= CrossPromo.Count;
				UpdateCounter();
				UpdatePromoText();
				PromoIndex=(PromoIndex + 1) % CrossPromo.Count;				
			}
			else
			{
				PromoIndex = 0;
				NameActive = false;
				currPromo = null;
				UpdateCounter();
			}
		}
	}
}
