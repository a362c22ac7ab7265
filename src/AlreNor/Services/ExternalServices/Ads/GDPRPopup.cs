/*
 * Drives the consent popup prefab that AdsCenter spawns. Awake normalizes the privacy address and
 * wires the buttons, and AdsCenter then takes the choice through GetCallBack. Accept and reject
 * resolve that promise with true or false and close rejects it; each of these forwards the
 * matching consent to AdsCenter and removes the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using RSG;
using AlreNor.Services.ExternalServices.Analytics;

namespace AlreNor.Services.ExternalServices.Ads
{
	public class GDPRPopup : MonoBehaviour
	{
		[Header("URL")]
		public string PrivacyURL = "https://studio.example/#/privacy";

		[Header("Buttons")]

		public Button AcceptButton;
		public Button RejectButton;
		public Button CloseButton;
		public Button PrivacyButton;

		[Header("Animator")]
		public Animator Animator;
		public string AnimatorCloseTrigger = "Close";

		private IAdsProvider                      _provider;
		private Promise<bool>            _closePromise;

		void Awake()
		{
			// An empty address falls back to the default, and one without a scheme gets the http
			// scheme prepended so OpenURL receives a full address.
			if(string.IsNullOrEmpty(PrivacyURL))
				PrivacyURL = "https://studio.example/#/privacy";
			else if(!PrivacyURL.StartsWith("http://") && !PrivacyURL.StartsWith("https://"))
				PrivacyURL = "http://" + PrivacyURL;
			
			SetupButtons();
		}
		
		internal IPromise<bool> GetCallBack()
		{
			// A pending promise is reused, and a settled or missing one is replaced with a new
			// one.
			if(_closePromise == null || _closePromise.CurState != PromiseState.Pending)
				_closePromise = new Promise<bool>();

			return _closePromise;
		}
		private void SetupButtons()
		{
			UnityAction action;
			
			if (AcceptButton != null)
			{
				// Clearing listeners first keeps one handler per button.
				AcceptButton.onClick.RemoveAllListeners();
				action = () =>
				{
					// Clicks after a choice are ignored, so a closing popup cannot settle the
					// promise or change consent a second time.
					if(_closePromise.CurState != PromiseState.Pending)
						return;
					
					_closePromise.Resolve(true);
					AdsCenter.Instance.SetGDPRConsent (GDPREvents.CONSENT_TYPE.ACCEPTED);
					Close();
				};
				AcceptButton.onClick.AddListener(action);
			}

			if (RejectButton != null)
			{
				RejectButton.onClick.RemoveAllListeners();
				action = () =>
				{
					if(_closePromise.CurState != PromiseState.Pending)
						return;
					
					_closePromise.Resolve(false);
					AdsCenter.Instance.SetGDPRConsent (GDPREvents.CONSENT_TYPE.DENIED);
					Close();
				};
				RejectButton.onClick.AddListener(action);
			}

			if (CloseButton != null)
			{
				CloseButton.onClick.RemoveAllListeners();
				action = () =>
				{
					if(_closePromise.CurState != PromiseState.Pending)
						return;
					
					_closePromise.Reject( new Exception("No status defined.") );
					AdsCenter.Instance.SetGDPRConsent (GDPREvents.CONSENT_TYPE.UNKNOWN);
					Close();
				};
				CloseButton.onClick.AddListener(action);
			}

			if (PrivacyButton != null)
			{
				PrivacyButton.onClick.RemoveAllListeners();
				action = () =>
				{
					if(_closePromise.CurState != PromiseState.Pending)
						return;
					
					// Opens the privacy page only while the choice is open, and leaves the popup
					// in place.
					Application.OpenURL(PrivacyURL);
				};
				PrivacyButton.onClick.AddListener(action);
			}
		}
		/// <summary>
		/// With an animator, the close trigger fires and destruction waits one second so the
		/// animation can play; without one the object is destroyed at once.
		/// </summary>
		private void Close()
		{
			if (Animator == null)
			{
				Destroy(gameObject);
				return;
			}

			Animator.SetTrigger(AnimatorCloseTrigger);
			Destroy(gameObject, 1);
		}
	}
}
