/*
 * Rewrites the race-left text as rich text. It shows either a coloured large count followed by
 * "race(s) before SPECIAL RACE &", or a centred "Special Race !" that also hides the next sibling
 * when no races remain.
 */
using AlreNor.Services.MetaGame.Shop;
using UI.StartMenu;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Shop
{
	[RequireComponent(typeof(Text))]
	public class ShopBanner : RaceLeftDisplay
	{
		[SerializeField] private int bigFontSize;
		[SerializeField] private int smallFontSize;
		[SerializeField] private Color raceCountColor;

		private void Awake()
		{
			// base.Awake sets left and may deactivate the object; the text is still rewritten
			// afterwards.
			base.Awake();
			var hex = ColorUtility.ToHtmlStringRGB(raceCountColor);
			if (left != 0)
			{
				// Pluralises on left + offset, not on the number shown, so with left 1 and offset
				// 1 it reads "races".
				var countText = (left + offset) <= 1 ? "race" : "races";
				GetComponent<Text>().text = string.Format("<color=#{0}><size={1}>{2}</size></color>" +
				                                          " <size={3}>{4} before</size>" +
				                                          " <size={5}>SPECIAL RACE</size> &",
					hex, bigFontSize, left, smallFontSize, countText, bigFontSize);
			}
			else
			{
				var text = GetComponent<Text>();
				text.text = string.Format("<color=#{0}><size={1}>Special Race !</size></color>", hex, bigFontSize);
				text.alignment = TextAnchor.MiddleCenter;
				text.transform.parent.GetChild(text.transform.GetSiblingIndex() + 1).gameObject.SetActive(false);
			}
		}
	}
}
