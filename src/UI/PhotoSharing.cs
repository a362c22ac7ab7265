/*
 * When the button is clicked, shares a snapshot of the child RawImage with a random caption and
 * the hashtag, and reports both the click and the share callback to analytics. The first click
 * copies the image into a readable Texture2D, and later clicks reuse that copy.
 */
using System.Collections.Generic;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Tools.Extensions;
using NatShareU;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class PhotoSharing : MonoBehaviour
	{
		private const string HashTag = "#StickmanSnowRide";
		[SerializeField] private List<string> shareMessages = new List<string>
		{
			"Wiped out !",
			"Sick !",
			"Rad !",
			"What a Yard Sale !"
		};


		private Texture2D texture2D;

		private void Awake()
		{
			var button = GetComponent<Button>();
			button.onClick.AddListener(OnClicked);
		}

		private void OnClicked()
		{
			var message = string.Format("{0} {1}", shareMessages.RandomElement(), HashTag);
			if (texture2D == null)
			{
				// The RawImage's texture must be a RenderTexture, or the cast in ToTexture2D
				// throws.
				var texture = GetComponentInChildren<RawImage>().texture;
				texture2D = ToTexture2D(texture);
			}

			NatShare.Implementation.ShareImage(texture2D.EncodeToPNG(), message, Callback);
			AnalyticsCenter.SendEvent("Photo sharing clicked");
		}

		private void Callback()
		{
			AnalyticsCenter.SendEvent("Photo shared ");
		}

		private static Texture2D ToTexture2D(Texture tex)
		{
			var texture2D = new Texture2D(tex.width, tex.height);

			// The active render target is saved and restored, so the readback leaves later
			// rendering pointed where it was.
			var previousActive = RenderTexture.active;


			RenderTexture.active = (RenderTexture) tex;
			texture2D.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
			texture2D.Apply(false);
			RenderTexture.active = previousActive;

			return texture2D;
		}
	}
}
