/*
 * Fills the hub's app list. Once initialised, the page waits for the feature image to finish
 * loading and then fetches the other apps. On the main thread it creates one row per app under
 * AppList and grows the list's height to fit them. It then shows the container and hides the
 * inherited Loader. Any failure in the fetch is only logged, so the loader stays visible.
 */
using System.Collections;
using System.Collections.Generic;
using AlreNor.Services.DevTools;
using AlreNor.Services.MetaGame.CrossPromotion;
using AlreNor.Services.MetaGame.HubApps;
using AlreNor.Tools.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Hub
{
    public class AppsPage : AbstractPage
    {
        [SerializeField] private AppLineBehaviour AppIconPrefab;
        [SerializeField] private RectTransform AppList;
        [SerializeField] private GameObject AppContainer;
        [SerializeField] private CrossPromotionBehaviour FeatureImage;

        public override string Name => "Apps";

        protected override void AfterInit()
        {
            // The wait step is queued before the build step, so the list is filled only after
            // FeatureImage stops reporting IsLoading.
            Sequence.Create()
                .AddAction(this.WaitForFeature())
                .AddAction(() =>
                {
                    Canvas.ForceUpdateCanvases();
                    GlobalAppManager.GetOtherApps(string.Empty)
                        .ThenInMainThread(list =>
                        {
                            // Each app gets its own prefab instance, parented to AppList so the
                            // GridLayoutGroup places it.
                            foreach (var model in list)
                            {
                                var child = Instantiate(
                                    this.AppIconPrefab, 
                                    Vector3.zero,
                                    Quaternion.identity,
                                    this.AppList
                                );
                                
                                child.Init(model);
                                // The local position and rotation are reset so that only the grid
                                // layout decides where each row sits.
                                child.transform.localPosition = Vector3.zero;
                                child.transform.localRotation = Quaternion.identity;
                            }
                            
                            var gridLayout = AppList.GetComponent<GridLayoutGroup>();
                            
                            var appListSizeDelta = AppList.sizeDelta;

                            // The height math assumes three cells per row. For example, 7 apps
                            // give ceil(7/3) = 3 rows; with a cell height of 200, spacing of 20
                            // and top padding of 10, the height grows by 600 + 60 - 20 + 10 = 650.
                            // An empty list gives zero rows, so the height changes by padding.top
                            // minus spacing.y.
                            var rows = Mathf.CeilToInt(list.Count / 3f);
                            appListSizeDelta.y += gridLayout.cellSize.y * rows 
                                                  + gridLayout.spacing.y * rows 
                                                  - gridLayout.spacing.y 
                                                  + gridLayout.padding.top;
                            AppList.sizeDelta = appListSizeDelta;
                            
                            AppContainer.SetActive(true);
                            
                            Canvas.ForceUpdateCanvases();
                            // The loader is hidden only after the container is active and the
                            // canvases are rebuilt.
                            Loader.SetActive(false);
                        })
                        .Catch(err => Debug.LogError(err));
                })
                .Run(0);
        }

        private IEnumerator WaitForFeature()
        {
            // One WaitForSeconds instance is reused on every 0.1 second poll instead of allocating
            // a new one each time.
            var wait = new WaitForSeconds(0.1f);
            while (FeatureImage.IsLoading)
            {
                yield return wait;
            }
        }
    }
}
