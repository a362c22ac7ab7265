/*
 * Scene controller for a cross-promotion interstitial: InitScene swaps the main camera for the
 * interstitial camera and shows the close button only after a delay, and OnCloseAd swaps the
 * cameras back, unloads the scene and resolves AdClosed once unloading completes.
 */
using AlreNor.Services.DevTools;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Unity;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
	public class SceneCrossPromoInterstitial : ASceneController
	{
		
		[SerializeField] private Camera InterstitialCamera;
		[SerializeField] private GameObject CloseButton;
		[SerializeField] private float timeAbleToCloseInter;
		[SerializeField] private RectTransform adTransform;
        private Camera sceneCamera;
        
		/// <summary>
		/// Each InitScene creates a new promise, so AdClosed must be read after InitScene;
		/// OnCloseAd also relies on InitScene having stored sceneCamera.
		/// </summary>
		private Promise _adClosed;

		public IPromise AdClosed => _adClosed;

		private void Start()
        {
            adTransform.Rescale(Screen.width, Screen.height, RESCALE_MODE.FIT);
        }

		public override void InitScene()
		{
			_adClosed = new Promise();
			sceneCamera = Camera.main;
			sceneCamera.gameObject.SetActive(false);
			InterstitialCamera.gameObject.SetActive(true);
			CloseButton.SetActive(false);
			// timeAbleToCloseInter is in seconds; until then the ad cannot be closed.
			Sequence.Create()
			        .AddRealTimeDelay(timeAbleToCloseInter)
			        .AddAction(() => CloseButton.SetActive(true)).Run();
		}

		public void OnCloseAd()
		{
            CloseButton.SetActive(false);
            InterstitialCamera.gameObject.SetActive(false);
            sceneCamera.gameObject.SetActive(true);
            SceneManager.UnloadSceneAsync("CrossPromoInterstitial").completed +=
	            (response) =>
	            {
		            _adClosed.Resolve();
		            
	            };
		}
	}
}
