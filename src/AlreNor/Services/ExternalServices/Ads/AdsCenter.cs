/*
 * Runs one ads manager that wraps a single provider and puts interstitial, rewarded and banner
 * display behind SDK readiness. Construction happens only through Init. It starts the provider,
 * handles consent, then loads one interstitial and one rewarded ad before settling the shared init
 * promise. Every load and display path first goes through WaitUntilInitialized, which polls the
 * SDK on the main thread and caches success. Interstitial pacing combines a stored game count with
 * real-time delays, and any shown video resets both. When no ad is ready, display either fails at
 * once or races a fresh load against a real-time timeout, depending on whether a loading screen
 * was registered.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.GamingCloud.WorkspaceSettings;
using AlreNor.Services.MetaGame.CrossPromotion;
using AlreNor.Services.Security;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Class;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.Unity;
using RSG;
using System;
using System.Collections;
using UnityEngine;

namespace AlreNor.Services.ExternalServices.Ads{

    public class AdsCenter{
        public static AdsCenter Instance { get; private set; }
        public static bool IsInitialized { get { return Instance != null; } }

	/// <summary>
	/// Notification names for rewarded ad events; each value is the same text as its field name,
	/// and the fields are mutable statics.
	/// </summary>
	public static string Notif_Rewarded_Started = "Notif_Rewarded_Started";
	public static string Notif_Rewarded_Loaded = "Notif_Rewarded_Loaded";
	public static string Notif_Rewarded_LoadFailed = "Notif_Rewarded_LoadFailed";
	public static string Notif_Rewarded_Clicked = "Notif_Rewarded_Clicked";
	public static string Notif_Rewarded_Error = "Notif_Rewarded_Error";
	public static string Notif_Rewarded_Reward = "Notif_Rewarded_Reward";
	public static string Notif_Rewarded_Closed = "Notif_Rewarded_Closed";
	public static string Notif_Rewarded_LeavingApp = "Notif_Rewarded_LeavingApp";

	/// <summary>
	/// Notification names for interstitial events, built the same way as the rewarded ones.
	/// </summary>
	public static string Notif_Interstitial_Started = "Notif_Interstitial_Started"; 
	public static string Notif_Interstitial_LoadFailed = "Notif_Interstitial_LoadFailed"; 
	public static string Notif_Interstitial_Loaded = "Notif_Interstitial_Loaded"; 
	public static string Notif_Interstitial_Clicked = "Notif_Interstitial_Clicked"; 
	public static string Notif_Interstitial_Closed = "Notif_Interstitial_Closed"; 		
        /// <summary>
        /// Pacing settings: an interstitial is blocked until the min delay has passed since the
        /// last shown video, and becomes due once the max delay has passed or the game count
        /// reaches the games threshold.
        /// </summary>
        private float _minDelayBetweenInterstitial;
        private float _maxDelayBetweenInterstitial;
        private int _nbGamesBetweenInterstitial;
        /// <summary>
        /// DataCache key for the count of games since the last shown video; the constructor reads
        /// it back.
        /// </summary>
        private const string NbGamesCountKey = "MJNbGamesSinceLastInterstitial";
        private int _nbGamesCount;
        /// <summary>
        /// Time.unscaledTime of the last shown video, so pacing is not affected by Time.timeScale.
        /// </summary>
        private float _lastTimeInterstitial;

        /// <summary>
        /// Optional custom consent popup prefab and the canvas it is spawned under; both must be
        /// set for it to replace the provider's own popup.
        /// </summary>
        static private GDPRPopup GDPRPopup;
        static private Transform GDPRCanvas;
        /// <summary>
        /// Loading screen prefab and parent from SetLoadingScreen; a non-null prefab makes the
        /// display methods wait for a load instead of failing at once.
        /// </summary>
        static private GameObject _loadingScreen;
        static private Transform _loadingScreenParent;
        static private GameObject _activeLoadingScreen;
        /// <summary>
        /// Real-time seconds the display methods wait for a fresh load before giving up.
        /// </summary>
        public static int TimeOutSecond = 10;
        private AdsCenter(float minDelayBetweenInterstitial, float maxDelayBetweenInterstitial, int nbGamesBetweenInterstitial, bool enableFirstAds = false, string appleId = null, string androidId = null)
        {
            _minDelayBetweenInterstitial = minDelayBetweenInterstitial;
            _maxDelayBetweenInterstitial = maxDelayBetweenInterstitial;
            // With enableFirstAds the clock starts one max delay in the past. With max 30, elapsed
            // time at unscaledTime 0 is 0 - (-30) = 30, so just after start the max-delay rule
            // already allows an interstitial. Without it the clock starts at 0, and the full 30
            // seconds must pass unless the game count triggers first.
            _lastTimeInterstitial = enableFirstAds ? -maxDelayBetweenInterstitial : 0;
            _nbGamesBetweenInterstitial = nbGamesBetweenInterstitial;
            _nbGamesCount = DataCache.GetValue(NbGamesCountKey, 0);

            // When the provider singleton is null the manager still exists, but every path that
            // waits for initialization rejects.
            _provider = MoPubProvider.Instance;
            if (_provider != null)
            {
                AdsEvents.AdsInitialization(INIT_STATE.START);
                _provider.Init(appleId, androidId);
                // Consent comes before the first loads. Any consent failure, including the "No
                // PopUp needed." rejection, is logged and turned into false so that loading still
                // runs.
                ShowGDPRPopUp(force: false, location: "start")
                    .Catch(err =>
                    {
                        ShellLog.LogWarning(ShellLog.LogSource.Ads, err);
                        return Promise<bool>.Resolved(false);
                    })
                    .Then(result => Promise<bool>.All(LoadInterstitial(), LoadRewarded(false,1)))
                    .Then(_ => _initPromise.Resolve())
                    .Catch(ex => _initPromise.Reject(ex));
            }
            else
            {
                ShellLog.LogWarning(ShellLog.LogSource.Ads, "DON'T FORGET TO DEFINE A GAME OBJECT WITH THE MoPubProvider COMPONENT");
                // Rejecting here, inside the constructor, is why Init creates the promise before
                // constructing.
                _initPromise.Reject(new SystemException("DON'T FORGET TO DEFINE A GAME OBJECT WITH THE MoPubProvider COMPONENT"));
            }
        }
        
        /// <summary>
        /// Only the first call builds the instance. The returned promise resolves once consent
        /// handling and the first interstitial and rewarded loads are done, and rejects when a load fails.
        /// </summary>
        public static IPromise Init(float minDelayBetweenInterstitial = 0, float maxDelayBetweenInterstitial = 30, int nbGamesBetweenInterstitial = 3, bool enableFirstAds = false, string appleId = null, string androidId = null)
        {
            if (Instance != null)
                return Promise.Rejected(new Exception("Already Initialized"));
            
            // Created before construction because the constructor may settle it synchronously; the
            // field is static so the constructor can reach it.
            _initPromise = new Promise();
            // Instance is set even when no provider exists, so every later Init call is rejected.
            Instance = new AdsCenter(minDelayBetweenInterstitial, maxDelayBetweenInterstitial, nbGamesBetweenInterstitial, enableFirstAds, appleId, androidId);
            return _initPromise;
        }

        static public void SetCustomGDPR(GDPRPopup popUp, Transform canvasPopUp)
        {
            GDPRPopup = popUp;
            GDPRCanvas = canvasPopUp;
        }
        
        static public void SetLoadingScreen(GameObject loadingScreen, Transform parentCanvas)
        {
            _loadingScreen = loadingScreen;
            _loadingScreenParent = parentCanvas;
        }

        public GameObject ShowLoadingScreen()
        {
			return null;
        }

        public void DestroyLoadingScreen()
        {
            if(_activeLoadingScreen != null)
                GameObject.Destroy(_activeLoadingScreen);
        }

        public void MarkVideoAdsShown(AD_TYPE type, AD_LOCATION location)
        {
            MarkVideoAdsShown(type, location.ToString());
        }

        /// <summary>
        /// Records any shown video, interstitial or rewarded: it resets the game count and restarts
        /// the delay clock, so both pacing rules start again from this moment.
        /// </summary>
        public void MarkVideoAdsShown(AD_TYPE type, string location = null)
        {
            AdsEvents.AdsShown(type, location);
            SetNbGamesCount(0);
            _lastTimeInterstitial = Time.unscaledTime;
        }
        
        /// <summary>
        /// False without a provider instead of throwing.
        /// </summary>
        public bool IsInterstitialReady => _provider != null && _provider.IsInterstitialReady;

        /// <summary>
        /// Pacing setters take effect on the next ShouldPlayInterstitial call and are not stored in
        /// DataCache.
        /// </summary>
        public void SetMinDelayBetweenInterstitial(float newDelay)
        {
            _minDelayBetweenInterstitial = newDelay;
        }

        public void SetMaxDelayBetweenInterstitial(float newDelay)
        {
            _maxDelayBetweenInterstitial = newDelay;
        }

        public void SetNbOfGamesBetweenInterstitial(int count)
        {
            _nbGamesBetweenInterstitial = count;
        }

        public bool ShouldPlayInterstitial()
        {
            if (_provider == null)
                return false;
            
            // The min delay wins: inside it nothing makes an ad due, not even the game count.
            if(Time.unscaledTime - _lastTimeInterstitial < _minDelayBetweenInterstitial)
                return false;

            // The +1 counts the game that is ending, because DisplayEndGameInterstitial asks
            // before incrementing. With a threshold of 3 and a stored count of 2, 2 + 1 >= 3 gives
            // true on the third game.
            bool shouldPlay = (Time.unscaledTime - _lastTimeInterstitial > _maxDelayBetweenInterstitial) || (_nbGamesCount + 1 >= _nbGamesBetweenInterstitial);
            // A due ad with nothing loaded is reported as no fill, but true is still returned and
            // the display attempt handles the missing ad.
            if (shouldPlay && !_provider.IsInterstitialReady)
                AdsEvents.InterstitialFailed("no fill");
            return shouldPlay;
        }

        public IPromise<bool> DisplayEndGameInterstitial()
        {
            bool shouldDisplayInterstitial = ShouldPlayInterstitial();
            // Counted after the decision and before display; a shown ad then resets it to 0
            // through MarkVideoAdsShown.
            SetNbGamesCount(_nbGamesCount + 1);
            
            if(shouldDisplayInterstitial)
                return DisplayInterstitial(AD_LOCATION.END_GAMES);;

            return Promise<bool>.Resolved(false);
        }

        public IPromise<bool> LoadInterstitial()
        {
            return LoadInterstitial(false);
        }
        /// <summary>
        /// Load step shared by the public overload and the back-off retries; without a provider it
        /// throws synchronously instead of returning a rejected promise.
        /// </summary>
        private IPromise<bool> LoadInterstitial(bool exponentialBackOff, int nbRepeat = 1)
        {
            if(_provider == null)
                throw new ProviderNotSetupException();

            // The back-off is created once, with a callback that re-enters this method in back-off
            // mode with its repeat count; a plain request resets it.
            if (_interLoadBackOff == null)
                _interLoadBackOff = new ExponentialBackOff(_nbRepeat => LoadInterstitial(true,_nbRepeat));
            else if(!exponentialBackOff)
                _interLoadBackOff.Reset();
            
            // Runs the provider load on the main thread after initialization, reports the outcome
            // to the back-off and passes the loaded flag through unchanged.
            return WaitUntilInitialized().ThenInMainThread(()=> _provider.LoadInterstitial(exponentialBackOff, nbRepeat).Then(loaded =>
            {
                if (_interLoadBackOff != null)
                {
                    if(loaded)
                        _interLoadBackOff.Succeded();
                    else
                        _interLoadBackOff.Failed(); 
                }
                return loaded;
            }));
        }

        public IPromise<bool> DisplayInterstitial(AD_LOCATION location)
        {
            return DisplayInterstitial(location.ToString());
        }

        /// <summary>
        /// Resolves true when an interstitial or the cross-promotion fallback was shown. Every
        /// rejection in the main chain ends in CrossPromotionController.GetInterstitial, and a true
        /// result is recorded through MarkVideoAdsShown.
        /// </summary>
        public IPromise<bool> DisplayInterstitial(string location = null)
        {
            ShowLoadingScreen();
            
            return WaitUntilInitialized()
                .Then(()=>
                {
                    if (_provider.IsInterstitialReady)
                    {
                        DestroyLoadingScreen();
                        AdsEvents.InterstitialPrint(location);
                        return _provider.DisplayInterstitial();
                    }
                    else if(_loadingScreen == null)
                    {
                        // Without a loading screen there is no wait: a load starts for the next
                        // call and the rejection sends this call to the cross-promotion fallback.
                        LoadInterstitial();
                        return Promise<bool>.Rejected(new TimeoutException());
                    }

                    // The timeout and the load race to settle result, and each settle checks
                    // Pending so the later one does nothing.
                    Promise<bool> result = new Promise<bool>();

                    // After TimeOutSecond real seconds a still-pending call is reported as no fill
                    // and rejected, which also leads to the cross-promotion fallback.
                    Sequence timeoutSequence = Sequence.Create().AddRealTimeDelay(TimeOutSecond)
                        .AddAction(() =>
                        {
                            if (result.CurState == PromiseState.Pending)
                            {
                                AdsEvents.InterstitialFailed("no fill");
                                result.Reject(new TimeoutException());
                            }
                            DestroyLoadingScreen();
                        });

                    LoadInterstitial()
                        .Then(loaded =>
                        {
                            // A load that finishes in time stops the timer, so its action never
                            // runs.
                            if (timeoutSequence.IsRunning)
                                timeoutSequence.StopNow();

                            DestroyLoadingScreen();
                            // A load that finishes after the timeout leaves result alone and
                            // displays nothing, even when loaded is true.
                            if (loaded && result.CurState == PromiseState.Pending)
                            {
                                AdsEvents.InterstitialPrint(location);
                                return _provider.DisplayInterstitial()
                                    .Then(shown =>
                                    {
                                        if (result.CurState == PromiseState.Pending)
                                            result.Resolve(shown);
                                        return shown;
                                    });
                            }

                            // A failed load also settles the call as a timeout.
                            if (result.CurState == PromiseState.Pending)
                                result.Reject(new TimeoutException());

                            // The promise returned here is dropped; the caller only sees result.
                            return Promise<bool>.Resolved(false);

                        });


                    // The timer starts only after the load is requested. If the load has already
                    // settled, the timer's action later finds result settled and only removes the
                    // loading screen.
                    timeoutSequence.Run();
                    
                    
                    return result;
                }).Catch(err => CrossPromotionController.GetInterstitial())
                .Then(shown =>
                {
                    if (shown)
                        MarkVideoAdsShown(AD_TYPE.Interstitial, location);
                    return shown;
                });
        }

        public bool IsRewardedReady => _provider != null && _provider.IsRewardedReady;

        public IPromise<bool> LoadRewarded(bool exponentialBackOff = false, int nbRepeat = 1)
        {
            if(_provider == null)
                throw new ProviderNotSetupException();
            
            if (_rewardedLoadBackOff == null)
                _rewardedLoadBackOff = new ExponentialBackOff(_nbRepeat => LoadRewarded(true,_nbRepeat));
            else if(!exponentialBackOff)
                _rewardedLoadBackOff.Reset();
            
            return WaitUntilInitialized().ThenInMainThread(()=> _provider.LoadRewarded(exponentialBackOff, nbRepeat).Then(loaded =>
            {
                if (_rewardedLoadBackOff != null)
                {
                    if(loaded)
                        _rewardedLoadBackOff.Succeded();
                    else
                        _rewardedLoadBackOff.Failed();
                }
                return loaded;
            }));
        }
        
        public IPromise<ActionToken> DisplayRewarded(AD_LOCATION location)
        {
            return DisplayRewarded(location.ToString());
        }

        /// <summary>
        /// Resolves an ActionToken when the rewarded video gives a token, or null when it does not.
        /// There is no fallback here, so a timeout reaches the caller as a rejection.
        /// </summary>
        public IPromise<ActionToken> DisplayRewarded(string location = null)
        {
            ShowLoadingScreen();

            return WaitUntilInitialized()
                .Then(() =>
                {
                    Promise<ActionToken> result 
                        = new Promise<ActionToken>();
                    
                    // Turns the provider's token string into the call's result: an empty token
                    // means no reward and gives null; otherwise a new token is made, sent to the
                    // server and returned.
                    Func<string, ActionToken> shownCallback = (token) =>
                    {
                        if (string.IsNullOrEmpty(token))
                        {
                            if (result.CurState == PromiseState.Pending)
                                result.Resolve(null);
                            return null;
                        }
                        
                        ActionToken tok
                            = new ActionToken(ACTION_ID.DISPLAY_REWARDED.ToString(), null);
                        
                        // The server call's promise is not awaited, so the token is returned
                        // whatever that request does.
                        DataLoader.GetOne<ActionToken>("/signed/ads/reward/video/create", "action_token", tok.ToJSON(), null);
                        // The Pending check keeps the first settle, since the timeout may already
                        // have rejected result.
                        if (result.CurState == PromiseState.Pending)
                            result.Resolve(tok);
                        return tok;
                    };
                    
                    if (_provider.IsRewardedReady)
                    {
                        DestroyLoadingScreen();
                        AdsEvents.RewardedPrint(location);
                        return _provider.DisplayRewarded().Then(shownCallback);
                    }
                    else if(_loadingScreen == null)
                    {
                        LoadRewarded();
                        // Without a loading screen a missing ad gives null at once, while a load
                        // starts for the next call.
                        return Promise<ActionToken>.Resolved(null);
                    }


                    
                    Sequence timeoutSequence = Sequence.Create().AddRealTimeDelay(TimeOutSecond)
                        .AddAction(() =>
                        {
                            // The timeout acts only on a pending call, so once a result exists it
                            // also skips removing the loading screen.
                            if(result.CurState != PromiseState.Pending)
                                return;
                            
                            AdsEvents.RewardedFailed("no fill");
                            result.Reject(new TimeoutException());
                            DestroyLoadingScreen();
                        });

                    LoadRewarded()
                        .Then(loaded =>
                        {
                            if (timeoutSequence.IsRunning)
                                timeoutSequence.StopNow();

                            DestroyLoadingScreen();
                            if (loaded && result.CurState == PromiseState.Pending)
                            {
                                AdsEvents.RewardedPrint(location);
                                return _provider.DisplayRewarded().Then(shownCallback);
                            }

                            // A failed or late load gives null, not a rejection.
                            if (result.CurState == PromiseState.Pending)
                                result.Resolve(null);

                            return Promise<ActionToken>.Resolved(null);
                        });


                    timeoutSequence.Run();
                    
                    
                    return result;
                })
                .Then(shown =>
                {
                    // Only a real token counts as a shown video for pacing.
                    if (shown != null)
                        MarkVideoAdsShown(AD_TYPE.Rewarded, location);
                    return shown;
                });
        }

        /// <summary>
        /// Waits for initialization, so the banner is requested only once the SDK is ready and the
        /// call rejects otherwise.
        /// </summary>
        public IPromise DisplayBanner()
        {
            return WaitUntilInitialized()
                .Then(() => _provider.DisplayBanner());
        }

        public void HideBanner()
        {
            if(_provider == null)
                return;
            _provider.HideBanner();
        }

        /// <summary>
        /// Shared by startup and settings. It resolves with the result of whichever popup is shown,
        /// and rejects when no popup is due and force is false.
        /// </summary>
        public IPromise<bool> ShowGDPRPopUp(bool force = false, string location = "settings")
        {
            // Concurrent calls get the same pending promise, so a second popup is not opened while
            // one is waiting.
            if(_gdprPromise != null && _gdprPromise.CurState == PromiseState.Pending)
                return _gdprPromise;
            
            // Stored for the status event that SetGDPRConsent raises later.
            lastGDPRLocation = location;
            _gdprPromise = WaitUntilInitialized().ThenInMainThread(() =>
            {
                if (_provider.CanShowPopUp() || force)
                {
                    // The custom popup is used only when both the prefab and its canvas were
                    // registered.
                    if (GDPRPopup == null || GDPRCanvas == null)
                    {
                        lastGDPRIsCustom = false;
	                    GDPREvents.GDPRPopupShow(lastGDPRIsCustom, location);
                        return _provider.ShowGDPRPopUp(force);
                    }
                    
                    lastGDPRIsCustom = true;
	                GDPREvents.GDPRPopupShow(lastGDPRIsCustom, location);
                    // The spawned copy reports the choice through the promise from its
                    // GetCallBack.
                    GDPRPopup popUp = GameObject.Instantiate(GDPRPopup, GDPRCanvas);
                    return popUp.GetCallBack();
                }

                return Promise<bool>.Rejected(new Exception("No PopUp needed."));
            });
            
            return _gdprPromise;
        }
        
        private bool lastGDPRIsCustom = false;
        private String lastGDPRLocation = null;

        /// <summary>
        /// Called by the popup buttons. It waits for initialization, skips unchanged consent so
        /// repeated choices raise no event, and tags a change with how and where the last popup was
        /// shown.
        /// </summary>
        internal void SetGDPRConsent(GDPREvents.CONSENT_TYPE type)
        {
            WaitUntilInitialized().Then(() =>
            {
                if(GetGDPRConsent() == type)
                    return;
                
                _provider.SetGDPRConsent(type);
	            GDPREvents.GDPRStatusChanged(type, lastGDPRIsCustom, lastGDPRLocation);
            });
        }

        /// <summary>
        /// Reads straight from the provider without waiting, so it needs a provider to exist.
        /// </summary>
        public GDPREvents.CONSENT_TYPE GetGDPRConsent()
        {
            return _provider.GetGDPRConsent();
        }
        
        /// <summary>
        /// Keeps the field and the DataCache value in step; every change to the count after
        /// construction goes through here.
        /// </summary>
        private void SetNbGamesCount(int nb)
        {
            _nbGamesCount = nb;
            DataCache.CacheValue(NbGamesCountKey, _nbGamesCount);
        }
	
        /// <summary>
        /// One back-off per ad kind, created on the first load of that kind.
        /// </summary>
        private ExponentialBackOff _interLoadBackOff;
        private ExponentialBackOff _rewardedLoadBackOff;
        private IAdsProvider _provider;
        /// <summary>
        /// Set once the SDK has been seen ready; WaitUntilInitialized then resolves at once.
        /// </summary>
        private bool _isProviderInitialized;
        private bool _hasProviderfailed;
        private static Promise _initPromise;
        private Promise<bool> _gdprPromise;

        /// <summary>
        /// Each call made before readiness starts its own polling coroutine on the main thread.
        /// </summary>
        private IPromise WaitUntilInitialized()
        {
            if (_isProviderInitialized)
                return Promise.Resolved();
			
            Promise prm = new Promise();

            MainThreadExecutor.ExecuteCoroutine(WaitUntilInitializedCoroutine(prm));
		
            return prm;
        }
		
        private IEnumerator WaitUntilInitializedCoroutine(Promise prm)
        {
            WaitForSecondsRealtime wait = new WaitForSecondsRealtime(0.1f);

            int nbTry = 0;
            // Polls every 0.1 real seconds. nbTry runs from 0 to 31, so an SDK that never becomes
            // ready gets 31 waits, about 3.1 seconds, before the check below fails.
            while (_provider != null && !_provider.IsSDKInitialized() && nbTry <= 30)
            {
                yield return wait;
                nbTry++;
            }
            
            // One more wait follows the loop in every case, including success and a missing
            // provider.
            yield return wait;
			
            // Only the timeout leaves nbTry above 30; a null provider leaves the loop at once and
            // is rejected in the else branch.
            if(nbTry > 30)
            {
                _hasProviderfailed = true;
                prm.Reject(new Exception("Provider couldn't be initialized."));
            }
            else
            {
                // Success is cached only when a provider exists, so without one every later call
                // polls and rejects again.
                _isProviderInitialized = _provider != null;
                if(_isProviderInitialized)
                    prm.Resolve();
                else
                    prm.Reject(new Exception("No Provider Defined."));
            }
        }
    }
}
