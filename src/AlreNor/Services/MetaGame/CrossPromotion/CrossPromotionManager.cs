/*
 * Fetches cross-promotion entries per promotion type and caches the pending fetches. For video
 * promotions it downloads the media into persistent storage and builds a prepared VideoPlayer on
 * this game object, streaming the remote URL instead when the download fails. Prepared players sit
 * in a static dictionary keyed by slug and ads type, and the display, readiness and hide calls all
 * look players up by that key. Displaying pauses every registered player, plays the chosen one
 * into the shared RenderTexture, drops the cached fetch and runs Init again for that type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using AlreNor.Tools.NET;
using AlreNor.Tools.Unity;
using RSG;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Video;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionManager : MonoBehaviour
    {
        // Singleton stuff
        #region Singleton

        
        private static CrossPromotionManager _instance;

        /// <summary>
        /// _instance is set only in Start, so until the first manager's Start has run this logs a
        /// warning and returns null; callers must handle null.
        /// </summary>
        public static CrossPromotionManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    ShellLog.LogWarning(ShellLog.LogSource.CrossPromotion, "You should have put this script to a GameObject");
                }
                return _instance;
            }
        } 

        #endregion

        /// <summary>
        /// Shared across instances and holds only prepared players, which are components on the
        /// manager's game object, keyed as Slug_AdsType.
        /// </summary>
        public static Dictionary<string, VideoPlayer> CrossPromotionVideoPlayer = new Dictionary<string, VideoPlayer>();

        /// <summary>
        /// One fetch promise per promotion type, shared by overlapping Init calls; an entry is
        /// removed when its fetch fails and each time its type is displayed.
        /// </summary>
        private Dictionary<CROSSPROMOTION_TYPE, IPromise<CrossPromotionModel>> CachedPromises = new Dictionary<CROSSPROMOTION_TYPE, IPromise<CrossPromotionModel>>();

        /// <summary>
        /// Every playing video draws into this one texture.
        /// </summary>
        public RenderTexture texture;

        /// <summary>
        /// Types fetched, with their videos prepared, when Start runs.
        /// </summary>
        public List<CROSSPROMOTION_TYPE> PreloadTypes;
        /// <summary>
        /// A later manager destroys its own game object and skips Init, so state lives only in the
        /// first one, which DontDestroyOnLoad keeps across scene loads.
        /// </summary>
        void Start()
        {
            if (_instance != null  && _instance != this)
            {
                Destroy(gameObject);
                return;
            }

            if (_instance == null)
            {
                _instance = this;
            }
            Init(PreloadTypes);
            DontDestroyOnLoad(gameObject);
        }

        public IPromise Init(CROSSPROMOTION_TYPE crossPromotionType)
        {
            var list = new List<CROSSPROMOTION_TYPE>();
            list.Add(crossPromotionType);
            return Init(list);
        }
        /// <summary>
        /// Waits for the selected application, then reuses each type's cached fetch or starts a
        /// GetPromotion call; the combined promise rejects if any fetch rejects. The returned
        /// promise resolves once downloads and players have been started, not when the videos are
        /// prepared.
        /// </summary>
        public IPromise Init(List<CROSSPROMOTION_TYPE> crossPromotionTypes)
        {
            return ApplicationController.GetSelectedApplication(true).Then(app =>
            {
                var promises = new List<IPromise<CrossPromotionModel>>();
                foreach (var crossPromotionType in crossPromotionTypes)
                {
                    // A type listed twice reuses the promise cached by its first occurrence.
                    if (CachedPromises.ContainsKey(crossPromotionType))
                    {
                        promises.Add(CachedPromises[crossPromotionType]);
                    }
                    else
                    {
                        var promise = CrossPromotionController.GetPromotion(crossPromotionType);
                        var type = crossPromotionType;
                        // A failed fetch drops its cache entry so a later Init tries again.
                        promise.Catch(err => { CachedPromises.Remove(type);});
                        CachedPromises.Add(crossPromotionType, promise);
                        promises.Add(promise);                        
                    }
                }
                return Promise<CrossPromotionModel>.All(promises);
            }).Then(crossPromotionData => {
                foreach (var crossPromo in crossPromotionData)
                {
                    // Image promotions need nothing more once fetched.
                    if(!crossPromo.IsVideo)
                        continue;
                    var promotionModel = crossPromo;
                    // Only registered players are seen here, and a player is registered only after
                    // it is prepared.
                    if (!CrossPromotionVideoPlayer.ContainsKey(GetCrossPromoVideoPlayerKey(promotionModel)))
                    {
                        // A completed download plays the local file; a failed one falls back to
                        // streaming PromotionMedia.URL.
                        DownloadCrossPromoLocally(promotionModel).Then((data)=>CreateVideoPlayer(promotionModel, true)).Catch((error) =>
                        {
                            Debug.Log(error);
                            CreateVideoPlayer(promotionModel);
                            
                        });
                    }
                }
                return Promise.Resolved();
            });
        }

        /// <summary>
        /// With useLocalVideo set but no local file present, no player is created and the promotion
        /// stays not ready.
        /// </summary>
        private void CreateVideoPlayer(CrossPromotionModel crossPromotionModel, bool useLocalVideo = false)
        {
	        string localFilePath = null;
	        if (useLocalVideo)
	        {
		        localFilePath = GetExistingCrossPromoLocalPath(crossPromotionModel);
		        if (localFilePath == null)
		        {
			        return;
		        }
	        }
	        VideoPlayer videoPlayer = gameObject.AddComponent<VideoPlayer>();
            videoPlayer.source = VideoSource.Url;
            videoPlayer.url = !useLocalVideo ? crossPromotionModel.PromotionMedia.URL : localFilePath;
            videoPlayer.isLooping = crossPromotionModel.PromotionMedia.DoesLoop;
            videoPlayer.playOnAwake = false;
            videoPlayer.aspectRatio = VideoAspectRatio.Stretch;
            // Direct audio output is what lets track 0 be muted when the media asks for silence.
            videoPlayer.audioOutputMode = VideoAudioOutputMode.Direct;
            if(crossPromotionModel.PromotionMedia.DisableSound)
                videoPlayer.SetDirectAudioMute(0, true);
            videoPlayer.Prepare();

            this.Wait(() => videoPlayer.isPrepared, () =>
            {
                // Pausing at frame 0 keeps the prepared player on its first frame until
                // DisplayCrossPromo plays it.
                // A second Init made its own player while this one prepared: the first one kept stays.
                if (CrossPromotionVideoPlayer.ContainsKey(GetCrossPromoVideoPlayerKey(crossPromotionModel)))
                {
                    Destroy(videoPlayer);
                    return;
                }
                videoPlayer.Pause();
                videoPlayer.frame = 0;
                CrossPromotionVideoPlayer.Add(GetCrossPromoVideoPlayerKey(crossPromotionModel), videoPlayer);
            });
        }

        /// <summary>
        /// Runs the download coroutine through the main thread executor and returns a promise that
        /// resolves with null on success or rejects with the request error.
        /// </summary>
        private IPromise<JSONNode> DownloadCrossPromoLocally(CrossPromotionModel crossPromotionModel)
        {
            var promise = new Promise<JSONNode>();
            MainThreadExecutor.ExecuteCoroutine(TryToDownloadCrossPromoLocally(crossPromotionModel, promise));
            return promise;
        }

        private IEnumerator TryToDownloadCrossPromoLocally(CrossPromotionModel crossPromotionModel, Promise<JSONNode> promise)
        {
            var localFile = GetCrossPromoLocalPath(crossPromotionModel);
            if (!Directory.Exists(Path.GetDirectoryName(localFile)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(localFile));
            }

            // Any file already present counts as downloaded and is not fetched again.
            if (File.Exists(localFile))
            {
                promise.Resolve(null);
                yield break;
            }
            using (var webRequest = new UnityWebRequest(crossPromotionModel.PromotionMedia.URL))
            {
                webRequest.method = UnityWebRequest.kHttpVerbGET;
                // The body is written straight to localFile; removeFileOnAbort deletes the partial
                // file if the request is aborted.
                var dh = new DownloadHandlerFile(localFile);
                dh.removeFileOnAbort = true;
                webRequest.downloadHandler = dh;
                yield return webRequest.SendWebRequest();
                if (webRequest.isNetworkError || webRequest.isHttpError)
                {
                    Debug.Log(webRequest.error);
                    // The file holds the error's answer, not the video.
                    File.Delete(localFile);
                    promise.Reject(new Exception(webRequest.error));
                }
                else
                {
                    Debug.Log("Download saved to: " + localFile.Replace("/", "\\") + "\r\n" + webRequest.error);
                    promise.Resolve(null);
                }
            }
        }
        private string GetExistingCrossPromoLocalPath(CrossPromotionModel crossPromotionModel)
        {
	        var localFile = GetCrossPromoLocalPath(crossPromotionModel);
            return File.Exists(localFile) ? localFile : null;
        }

        /// <summary>
        /// Example: Slug "game" and AdsType "banner" give
        /// &lt;persistentDataPath&gt;/CrossPromoMedias/game_banner.mp4.
        /// </summary>
        private string GetCrossPromoLocalPath(CrossPromotionModel crossPromotionModel)
        {
	        var localFileFolder = Path.Combine(UnityEngine.Application.persistentDataPath, "CrossPromoMedias");
            return Path.Combine(localFileFolder, GetCrossPromoVideoPlayerKey(crossPromotionModel)+".mp4");
        }

        /// <summary>
        /// The same key names both the registered player and the downloaded file, so the two stay
        /// paired.
        /// </summary>
        private string GetCrossPromoVideoPlayerKey(CrossPromotionModel crossPromotionModel)
        {
            return crossPromotionModel.Slug + "_" + crossPromotionModel.AdsType;
        }

        /// <summary>
        /// When not ready, Init runs first, but Init resolves before a new player is prepared, so a
        /// video whose player was not yet registered is rejected as not ready.
        /// </summary>
        public IPromise<CrossPromotionModel> CheckAndDisplayCrossPromo(CROSSPROMOTION_TYPE crossPromotionType)
        {
            if (IsCrossPromoReady(crossPromotionType))
            {
                return DisplayCrossPromo(crossPromotionType);
            }
            return Init(crossPromotionType).Then(() => DisplayCrossPromo(crossPromotionType));
        }
        
        /// <summary>
        /// The promotion for the type's ads type must already be loaded; otherwise a fetch is
        /// started and the call rejects.
        /// </summary>
        public IPromise<CrossPromotionModel> DisplayCrossPromo(CROSSPROMOTION_TYPE crossPromotionType)
        {
            var adType = CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].adsType;

            if (CrossPromotionController.promotions == null || !CrossPromotionController.promotions.ContainsKey(adType))
            {
                Init(crossPromotionType);
                return Promise<CrossPromotionModel>.Rejected(new Exception("CrossPromotionController="));
            }

            var promotionModel = CrossPromotionController.promotions[adType];
            var videoPlayerKey = GetCrossPromoVideoPlayerKey(promotionModel);
            
            // Every registered player is paused, rewound and detached from the texture first, so
            // only one video plays at a time.
            foreach (var entry in CrossPromotionVideoPlayer)
            {
                HideCrossPromo(videoKey: entry.Key);
            }
            
            // Removing the cached fetch makes the Init below call GetPromotion again for this
            // type.
            CachedPromises.Remove(crossPromotionType);
            
            if (promotionModel.IsVideo)
            {
                // A player still preparing is not registered yet.
                if (!CrossPromotionVideoPlayer.ContainsKey(videoPlayerKey))
                    return Promise<CrossPromotionModel>.Rejected(new Exception("Video is not ready to be displayed"));
                CrossPromotionVideoPlayer[videoPlayerKey].targetTexture = texture;
                CrossPromotionVideoPlayer[videoPlayerKey].Play();
                if (!CrossPromotionVideoPlayer[videoPlayerKey].isPrepared)
                {
                    return Promise<CrossPromotionModel>.Rejected(new Exception("Video is not ready to be displayed"));
                }
            }
            
            // Starts the refetch for this type without waiting for it.
            Init(crossPromotionType);

            return Promise<CrossPromotionModel>.Resolved(promotionModel);
        }

        /// <summary>
        /// Ready when the promotion for the type's ads type is loaded and, for video types, a
        /// prepared player is registered under Slug_adsType.
        /// </summary>
        public bool IsCrossPromoReady(CROSSPROMOTION_TYPE crossPromotionType)
        {
            var adType = CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].adsType;
            var promotions = CrossPromotionController.promotions;
            var promotionIsMissing = promotions == null || !promotions.ContainsKey(adType);
            var promotionKey = promotions == null || !promotions.ContainsKey(adType) ? string.Empty : promotions[adType].Slug + "_" + adType;
            var videoIsMissing = CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].isVideo && (CrossPromotionVideoPlayer == null || !CrossPromotionVideoPlayer.ContainsKey(promotionKey));

            return !promotionIsMissing && !videoIsMissing;
        }

        /// <summary>
        /// Uses videoKey when given, otherwise builds the key from appSlug and the ads type of
        /// adTypeEnum, e.g. "game" with ads type "banner" gives "game_banner"; non-video types and
        /// calls with neither argument do nothing.
        /// </summary>
        public void HideCrossPromo(string appSlug = null, CROSSPROMOTION_TYPE? adTypeEnum = null, string videoKey = null)
        {
            if (videoKey != null || adTypeEnum != null)
            {
                if (videoKey != null || CrossPromotionController.crossPromotionAdsTypes[(CROSSPROMOTION_TYPE) adTypeEnum].isVideo)
                {
                    var adType = videoKey != null
                        ? null
                        : CrossPromotionController.crossPromotionAdsTypes[(CROSSPROMOTION_TYPE) adTypeEnum].adsType;
                    var key = (videoKey ?? (appSlug + "_" + adType));
                    if (CrossPromotionVideoPlayer.ContainsKey(key))
                    {
                        // Detaching the texture stops this player from drawing into the shared
                        // RenderTexture.
                        CrossPromotionVideoPlayer[key].targetTexture = null;
                        CrossPromotionVideoPlayer[key].Pause();
                        CrossPromotionVideoPlayer[key].frame = 0;
                    }
                }
            }
        }

        public void TrackImpression(string adType)
        {
        }
    }
}
