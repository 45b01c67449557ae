/*
 * Dialog that presents one cross-promotion ad. Show sets the button text and picture from the data
 * CrossPromo.ShowAd passes, and DownloadGame closes the dialog and opens that ad's store page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using CyveTix.Audio;
using CyveTix.Game.Utility;
using CyveTix.Game.UI;

namespace CyveTix.Game.CrossPromotion
{		
	public class CrossPromoPanel : UISimpleDialog
	{	
		public static CrossPromoPanel Instance { get; private set; }
		public TextMeshProUGUI textButton;
		public Sprite[] sprites;
		public Image image;
		private int index;
		
		public override void Init()
		{
			base.Init();
		}
		
		public void FullVisible()
		{
		}
		
		/// <summary>
		/// A missing "text" gives "play now". A missing "image" keeps the index from the previous
		/// Show.
		/// </summary>
		public override void Show(Dictionary<string,object> data,UnityAction action)
		{
			base.Show(data,action);			
			if (data.ContainsKey("text"))
			{
				textButton.text = data["text"] as string;
			}
			else
			{
				textButton.text = "play now";
			}
			
			if (data.ContainsKey("image"))
			{
				// "image" carries the ad's JSON array index, which selects the sprite and the ad
				// that DownloadGame opens.
				index = int.Parse(data["image"].ToString());
				// An index with no matching sprite leaves the picture unchanged, but DownloadGame
				// still uses that index.
				if (index>= 0 && index<sprites.Length)
				{
					image.sprite = sprites[index];
				}
			}

			AudioManager.PlaySound("dialog");
			
			this.ShowAnimation("ShowPausePanel");
		}
		
		public override void Close()
		{
			AudioManager.PlaySound("button");
			
			this.HideAnimation("HidePausePanel");
		}
		
		public void DownloadGame()
		{
			this.Close();
			CrossPromo.OpenAdStore(index);
		}
		
	}
}
