/*
 * Tracks a daily-reward streak for the signed-in player. It loads the reward products through
 * DataLoader and marks each one claimable, claimed, missed or unavailable from two profile dates:
 * the strike start and the last check-in. Checkin attaches an ActionToken to the current day's
 * product. Claim and ClaimAll consume those tokens and unlock the matching shop products. Restore
 * and Reset deal with a gap of more than one day. Shared state lives in the saved profile dates
 * and two DataCache entries: the product list and the DailyRewardCheckinResponse flags.
 */
using System;
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using AlreNor.Services.DevTools.Cache;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.GamingCloud.WorkspaceSettings;
using AlreNor.Services.MetaGame.DailyRewards.Model;
using AlreNor.Services.MetaGame.Money;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Services.Security;
using AlreNor.Services.UI.UltimateConsole;
using RSG;

namespace AlreNor.Services.MetaGame.DailyRewards
{
    public static class DailyRewardController
    {
        /// <summary>
        /// Cache key for the product list with its computed states; GetList, Checkin, Claim and
        /// ClaimAll all write here.
        /// </summary>
        private static string CACHE_KEY = "DAILY_REWARD";
        /// <summary>
        /// Cache key for the DailyRewardCheckinResponse that holds the ShouldRestore and
        /// ShouldClaim flags and the current check-in token.
        /// </summary>
        private static string CHECK_IN_CACHE_KEY = "DAILY_REWARD_CHECK_IN";
        /// <summary>
        /// File path handed to DataLoader.GetList together with the endpoint and CACHE_KEY when
        /// loading the product list.
        /// </summary>
        public static string FILE_PATH = "daily_rewards.json";

        /// <summary>
        /// Return all rewards ordered by day asc
        /// </summary>
        /// <returns>
        /// @Resolve(List< DailyRewardProduct >)
        /// @Reject(SystemException)
        /// </returns>
        public static IPromise<List<DailyRewardProduct>> Get(bool forceReset = false, bool needSDKInitialized = true)
        {
            // The argument is overwritten here, so callers cannot change it; GetList and Checkin
            // then request resolved profiles.
            needSDKInitialized = false;

            // A failed check-in is mapped to false, so the list still loads from cache or server
            // instead of rejecting.
            return Checkin(needSDKInitialized).Catch(error =>
            {
                return Promise<bool>.Resolved(false);
            }).Then(hasCheckedin =>
            {

                // A check-in that reports true forces GetList to bypass the cached list, so fresh
                // token states are read.
                if (hasCheckedin)
                {
                    forceReset = true;
                }

                return GetList(forceReset, needSDKInitialized);

            });

        }

        private static IPromise<List<DailyRewardProduct>> GetList(bool forceReset = false, bool needSDKInitialized = true)
        {
            needSDKInitialized = false;

            // Loads the product list from the /daily_reward/get endpoint, cached under CACHE_KEY
            // with FILE_PATH; forceReset is passed through to the loader.
            return DataLoader.GetList<DailyRewardProduct>("/daily_reward/get", "daily_reward", null, CACHE_KEY, true, FILE_PATH, false, false, forceReset, needSDKInitialized, null, 3, TIME_UNIT.Hours).Then((List<DailyRewardProduct> dailyRewardProducts) =>
            {
                bool wantSelfUserResolved = !needSDKInitialized;
                return Account.GetProfile(wantResolved: wantSelfUserResolved).Then(selfUser =>
                {
                    // Index of the last checked-in day within the cycle. Example: strike start day
                    // 0, last check-in day 8, 7 products gives 8 % 7 = 1.
                    int indexClaimedToday = (selfUser.LastCheckin.Date - selfUser.DailyRewardStrikeStart.Date).Days % dailyRewardProducts.Count;
                    // Whole days since the last check-in; 0 means the player already checked in
                    // today.
                    int missedDays = (DateTime.Now.Date - selfUser.LastCheckin.Date).Days;

                    // Order matters: an attached ActionToken wins over every other state, so a
                    // checked-in but unclaimed day shows CLAIMABLE even when its index is at or
                    // below indexClaimedToday.
                    for (int i = 0; i < dailyRewardProducts.Count; i++)
                    {
                        if (dailyRewardProducts[i].ActionToken != null)
                        {
                            dailyRewardProducts[i].SetState(DailyRewardProduct.STATE.CLAIMABLE);
                        }
                        else if (i <= indexClaimedToday)
                        {
                            dailyRewardProducts[i].SetState(DailyRewardProduct.STATE.CLAIMED);
                        }
                        else if (missedDays > 0 && i == (indexClaimedToday + 1))
                        {
                            // Only the slot right after the last checked-in one is marked MISSED,
                            // and only when today is later than the last check-in. Example: index
                            // 1 with missedDays 2 marks index 2 as MISSED.
                            dailyRewardProducts[i].SetState(DailyRewardProduct.STATE.MISSED);
                        }
                        else
                        {
                            dailyRewardProducts[i].SetState(DailyRewardProduct.STATE.UNAVAILABLE);
                        }
                    }
                    // States are cached with the list so later readers of CACHE_KEY see them
                    // without recomputing.
                    DataCache.CacheList<DailyRewardProduct>(CACHE_KEY, dailyRewardProducts);
                    return Promise<List<DailyRewardProduct>>.Resolved(dailyRewardProducts);
                });
            }).Catch(Promise<List<DailyRewardProduct>>.Rejected);
        }

        /// <summary>
        /// Resolves the raw day distance from strike start to last check-in, without the modulo
        /// used elsewhere. Example: start day 0, last check-in day 4 gives 4.
        /// </summary>
        public static IPromise<int> GetUserNbConsecutiveDays()
        {

            return Account.GetProfile(wantResolved: false).Then((SelfUser selfUser) =>
            {
                int indexOfStrikeDayToClaim = (selfUser.LastCheckin.Date - selfUser.DailyRewardStrikeStart.Date).Days;
                return Promise<int>.Resolved(indexOfStrikeDayToClaim);
            });

        }

        /// <summary>
        /// Runs Get first, so a check-in may happen before the index is computed.
        /// </summary>
        public static IPromise<int> GetCurrentIndex()
        {

            return Account.GetProfile(wantResolved: false).Then((SelfUser selfUser) =>
            {
                return Get().Then(dailyRewardProducts =>
                {
                    // A last check-in of DateTime.MinValue marks a player who never checked in or
                    // was reset, so the cycle starts at index 0.
                    if (selfUser.LastCheckin.Date == DateTime.MinValue)
                    {
                        return Promise<int>.Resolved(0);
                    }
                    else
                    {
                        // Counts from strike start to today rather than to the last check-in.
                        // Example: start day 0, today day 9, 7 products gives 9 % 7 = 2.
                        int indexOfStrikeDayToClaim = (DateTime.Now.Date - selfUser.DailyRewardStrikeStart.Date).Days;
                        return Promise<int>.Resolved(indexOfStrikeDayToClaim % dailyRewardProducts.Count);
                    }
                });
            });
        }

        /// <summary>
        /// Same computation as GetCurrentIndex but built on GetList. Checkin uses this version
        /// because GetCurrentIndex goes through Get, and Get calls Checkin again.
        /// </summary>
        public static IPromise<int> GetCurrentIndexNoCheckIn()
        {

            return Account.GetProfile(wantResolved: false).Then((SelfUser selfUser) =>
            {
                return GetList().Then(dailyRewardProducts =>
                {
                    if (selfUser.LastCheckin.Date == DateTime.MinValue)
                    {
                        return Promise<int>.Resolved(0);
                    }
                    else
                    {
                        int indexOfStrikeDayToClaim = (DateTime.Now.Date - selfUser.DailyRewardStrikeStart.Date).Days;
                        return Promise<int>.Resolved(indexOfStrikeDayToClaim % dailyRewardProducts.Count);
                    }
                });
            });

        }

        /// <summary>
        /// Get runs here and again inside GetCurrentIndex; the resolved index selects an entry from
        /// the first list.
        /// </summary>
        public static IPromise<DailyRewardProduct> GetActive()
        {

            return Get().Then(dailyRewardProducts =>
            {
                return GetCurrentIndex().Then(activeIndex => { return Promise<DailyRewardProduct>.Resolved(dailyRewardProducts[activeIndex]); });
            });
        }

        /// <summary>
        /// Always returns an object: the cached response, or a new default one when nothing is
        /// cached under CHECK_IN_CACHE_KEY.
        /// </summary>
        public static DailyRewardCheckinResponse GetCheckinResponse()
        {
            DailyRewardCheckinResponse dailyRewardCheckinResponse = DataCache.GetOne<DailyRewardCheckinResponse>(CHECK_IN_CACHE_KEY);
            if (dailyRewardCheckinResponse == null)
            {
                dailyRewardCheckinResponse = new DailyRewardCheckinResponse();
            }
            return dailyRewardCheckinResponse;
        }

        /// <summary>
        /// Return whether the player should restore his claim for a new day, because he missed yesterday and didn't restore yet
        /// </summary>
        public static bool ShouldRestore()
        {

            if (GetCheckinResponse() == null)
            {
                return false;
            }
            // Checkin sets this flag when a day was skipped, CheckIfBeginNewSerie sets it before
            // resetting, and RestoreProcessAfterPay and Reset clear it.
            return GetCheckinResponse().ShouldRestore;
        }

        /// <summary>
        /// Return whether the player should claim it by Claim() method
        /// </summary>
        public static bool ShouldClaim()
        {

            if (GetCheckinResponse() == null)
            {
                return false;
            }
            return GetCheckinResponse().ShouldClaim;
        }

        /// <summary>
        /// Return whether the player has an unclaimed product
        /// </summary>
        public static IPromise<bool> NeedToClaim()
        {

            // True as soon as any product still holds an ActionToken, the same test GetList uses
            // for CLAIMABLE.
            return Get().Then(dailyRewardProducts =>
            {
                bool foundClaimableProduct = false;
                foreach (DailyRewardProduct product in dailyRewardProducts)
                {
                    if (product.ActionToken != null)
                    {
                        foundClaimableProduct = true;
                        break;
                    }
                }

                return Promise<bool>.Resolved(foundClaimableProduct);

            });
        }

        /// <summary>
        /// Checkin current user
        /// </summary>
        /// <returns>
        /// @Resolve(bool)
        /// @Reject(SystemException)
        /// </returns>

        public static IPromise<bool> Checkin(bool needSDKInitialized = true)
        {
            needSDKInitialized = false;

            // Because needSDKInitialized is forced to false above, this always asks for a resolved
            // profile.
            return Account.GetProfile(true, !needSDKInitialized).Then(selfUser =>
            {

                // Already checked in today, or a last check-in dated later than today: nothing to
                // do.
                if (selfUser.LastCheckin.Date >= DateTime.Now.Date)
                {
                    return Promise<bool>.Resolved(false);
                }
                return GetList().Then(dailyRewardProducts =>
                {
                    return GetCurrentIndexNoCheckIn().Then(currentIndex =>
                    {
                        // The action parameters carry the cycle index as reward_key plus the
                        // category, product id and quantity of that day's product.
                        JSONObject actionParams = new JSONObject() { { "reward_key", currentIndex }, { "reward", new JSONObject() { { "category_id", dailyRewardProducts[currentIndex].Product.CategoryId }, { "product_id", dailyRewardProducts[currentIndex].Product.ProductId }, { "quantity", dailyRewardProducts[currentIndex].Product.Quantity } } } };

                        ActionToken checkinActionToken = new ActionToken("daily_reward", actionParams);

                        DailyRewardCheckinResponse checkinResponse = GetCheckinResponse();

                        // When the last product of the cycle still holds an unclaimed token, no
                        // new check-in is made; only ShouldClaim is raised and cached.
                        if (dailyRewardProducts != null && dailyRewardProducts[dailyRewardProducts.Count - 1].ActionToken != null)
                        {
                            // User has already finished his serie, we don't do any checkin
                            checkinResponse.SetShouldClaim(true);
                            DataCache.CacheOne<DailyRewardCheckinResponse>(CHECK_IN_CACHE_KEY, checkinResponse, writeOnFiles: false);
                            return Promise<bool>.Resolved(false);
                        }

                        // A last check-in before yesterday means at least one day was skipped.
                        // Example: last check-in day 3, today day 5. A never-used profile
                        // (MinValue) skips this branch and checks in normally; any other date
                        // raises ShouldRestore and stops.
                        if (selfUser.LastCheckin.Date < (DateTime.Now.AddDays(-1).Date))
                        {
                            // User will miss a day by doing a checkin today

                            if (selfUser.LastCheckin.Date != DateTime.MinValue)
                            {
                                // This user has already played the daily rewards and missed a day
                                checkinResponse.SetShouldRestore(true);
                                DataCache.CacheOne<DailyRewardCheckinResponse>(CHECK_IN_CACHE_KEY, checkinResponse, writeOnFiles: false);
                                return Promise<bool>.Resolved(false);

                            }

                        }

                        // Index 0 starts a new streak today, so later indices are counted from
                        // this date.
                        if (currentIndex == 0)
                        {
                            // user is probably registered or had the daily reward reset
                            selfUser.SetDailyRewardStrikeStart(DateTime.Now.Date);
                        }

                        // Recording today is what makes the guard at the top return early on later
                        // calls the same day.
                        selfUser.SetLastCheckIn(DateTime.Now.Date);

                        // The same token goes onto the response and the product;
                        // Claim(ActionToken) later finds the product by comparing action_token
                        // values.
                        checkinResponse.CreateActionToken(checkinActionToken);
                        dailyRewardProducts[currentIndex].CreateActionToken(checkinActionToken);

                        // Checked again after attaching, so claiming the final day of the cycle
                        // also raises ShouldClaim.
                        if (dailyRewardProducts != null && dailyRewardProducts[dailyRewardProducts.Count - 1].ActionToken != null)
                        {
                            checkinResponse.SetShouldClaim(true);
                        }

                        DataCache.CacheOne<DailyRewardCheckinResponse>(CHECK_IN_CACHE_KEY, checkinResponse, writeOnFiles: false);
                        DataCache.CacheList(CACHE_KEY, dailyRewardProducts);

                        // Persists the updated strike start and last check-in dates on the
                        // profile.
                        selfUser.Save();

                        return Promise<bool>.Resolved(false);
                    });
                });
            });
        }

        /// <summary>
        /// Restore missed daily reward in exchange of premium currency
        /// </summary>
        /// <returns></returns>
        public static IPromise<ActionToken> Restore(CURRENCY currencyRestoreType)
        {
            // Restore is allowed only while the ShouldRestore flag from Checkin is set.
            if (!ShouldRestore())
            {
                return Promise<ActionToken>.Rejected(new SystemException("Should not restore daily rewards"));
            }

            return ApplicationController.GetSelectedApplication(wantResolved: true).Then(app =>
            {
                DailyRewardConfig dailyRewardConfig = app.DailyReward;

                // The IAP currency is rejected before any payment is attempted.
                if (currencyRestoreType == CURRENCY.IAP)
                {
                    return Promise<ActionToken>.Rejected(new Exception("MJ_IAP is not actived"));
                }

                // Pays the configured restore price in the chosen currency, then rewrites the
                // streak dates; the promise resolves with null on success.
                return MoneyController.Pay(currencyRestoreType, dailyRewardConfig.GetRestorePrice(currencyRestoreType).Price).Then(wallet =>
                {
                    return RestoreProcessAfterPay().Then(() =>
                    {
                        return Promise<ActionToken>.Resolved(null);
                    });
                });
            }).Catch(Promise<ActionToken>.Rejected);
        }

        private static IPromise RestoreProcessAfterPay()
        {
            return Account.GetProfile(wantResolved: false).Then(selfUser =>
            {
                // Shifts the strike start forward by the skipped days so the streak continues.
                // Example: start day 0, last check-in day 2, today day 5 gives index 2 and padding
                // 5 - 3 = 2; the new start is day 2 and the last check-in becomes day 4
                // (yesterday), so the following Checkin sees no gap and uses index (5 - 2) = 3.
                int indexOfStrikeDayToClaim = (selfUser.LastCheckin.Date - selfUser.DailyRewardStrikeStart.Date).Days;
                int numberOfPaddingDays = (DateTime.Now.Date - selfUser.DailyRewardStrikeStart.AddDays(indexOfStrikeDayToClaim + 1).Date).Days;
                selfUser.SetDailyRewardStrikeStart(selfUser.DailyRewardStrikeStart.AddDays(numberOfPaddingDays));
                selfUser.SetLastCheckIn(DateTime.Now.Date.AddDays(-1));
                selfUser.Save();

                // Clearing the flag makes a later Restore or Reset reject until another gap is
                // detected.
                GetCheckinResponse().SetShouldRestore(false);

                DataCache.CacheOne<DailyRewardCheckinResponse>(CHECK_IN_CACHE_KEY, GetCheckinResponse(), writeOnFiles: false);

                return Checkin().Then((hasCheckedin) =>
                {
                    return Promise.Resolved();
                });
            });
        }

        /// <summary>
        /// Restart a new daily reward day, and automatically claim all claimable days
        /// </summary>
        /// <returns></returns>
        public static IPromise<DailyRewardResetResponse> Reset()
        {
            // Reset uses the same ShouldRestore guard; CheckIfBeginNewSerie sets the flag before
            // calling it.
            if (!ShouldRestore())
            {
                return Promise<DailyRewardResetResponse>.Rejected(new SystemException("Should not reset daily rewards"));
            }

            // Passing true stops ClaimAll from running CheckIfBeginNewSerie, which could call
            // Reset again.
            return ClaimAll(true).Then((List<ShopProduct> claimedProducts) =>
            {

                return Account.GetProfile(wantResolved: false).Then((SelfUser selfUser) =>
                {
                    // Setting both dates to MinValue makes the next Checkin treat the player as
                    // new: index 0, with the strike start set to today.
                    selfUser.SetDailyRewardStrikeStart(DateTime.MinValue);
                    selfUser.SetLastCheckIn(DateTime.MinValue);
                    selfUser.Save();

                    GetCheckinResponse().SetShouldRestore(false);

                    DataCache.CacheOne<DailyRewardCheckinResponse>(CHECK_IN_CACHE_KEY, GetCheckinResponse(), writeOnFiles: false);

                    return Checkin().Then((hasCheckedin) =>
                    {
                        return Promise<DailyRewardResetResponse>.Resolved(null);
                    });
                });

            });
        }

        /// <summary>
        /// Automatically claim all claimable days
        /// </summary>
        /// <returns></returns>
        public static IPromise<List<ShopProduct>> ClaimAll(bool wantToReset = false)
        {

            // Every product holding a token is consumed locally, then all are unlocked in one shop
            // call; the caches are rewritten only after the unlock resolves.
            return Get().Then(dailyRewardProducts =>
            {
                List<ShopProductRef> productRefsClaim = new List<ShopProductRef>();

                for (int i = 0; i < dailyRewardProducts.Count; i++)
                {
                    if (dailyRewardProducts[i].ActionToken != null)
                    {
                        dailyRewardProducts[i].ConsumeActionToken();
                        productRefsClaim.Add(dailyRewardProducts[i].Product);
                    }
                }

                return ShopController.UnlockMultipleShopProducts(productRefsClaim).Then(products =>
                {
                    DailyRewardCheckinResponse checkinResponse = GetCheckinResponse();
                    checkinResponse.ConsumeActionToken();
                    DataCache.CacheOne<DailyRewardCheckinResponse>(CHECK_IN_CACHE_KEY, checkinResponse, writeOnFiles: false);

                    DataCache.CacheList(CACHE_KEY, dailyRewardProducts);
                    // With wantToReset true the new-series check is skipped, since the caller is
                    // Reset itself.
                    if (wantToReset)
                    {
                        return Promise<List<ShopProduct>>.Resolved(products);
                    }
                    else
                    {
                        return CheckIfBeginNewSerie().Then((beginNewSerie) =>
                        {
                            return Promise<List<ShopProduct>>.Resolved(products);
                        });
                    }
                }).Catch(Promise<List<ShopProduct>>.Rejected);
            });
        }

        private static IPromise<bool> CheckIfBeginNewSerie()
        {
            return Account.GetProfile(wantResolved: false).Then((SelfUser selfUser) =>
            {
                // Days from strike start to today; reaching the product count means the full cycle
                // has elapsed. Example: 7 products, start day 0, today day 7 triggers a reset.
                int daysBtwStartAndNow = (DateTime.Now.Date - selfUser.DailyRewardStrikeStart.Date).Days;
                return Get().Then(dailyRewardProducts =>
                {
                    if (daysBtwStartAndNow < dailyRewardProducts.Count)
                    {
                        return Promise<bool>.Resolved(false);
                    }
                    else
                    {
                        // Raises ShouldRestore so Reset passes its own guard.
                        GetCheckinResponse().SetShouldRestore(true);
                        return Reset().Then((DailyRewardResetResponse resetResponse) =>
                        {
                            return Promise<bool>.Resolved(true);
                        });
                    }

                });

            });
        }

        /// <summary>
        /// Claim an DailyRewardProduct
        /// </summary>
        /// <returns>
        /// @Resolve(Product)
        /// @Reject(SystemException)
        /// </returns>
        public static IPromise<ShopProduct> Claim(DailyRewardProduct dailyRewardProduct)
        {
            // Only CLAIMABLE products can be claimed; others reject.
            if (dailyRewardProduct.State != DailyRewardProduct.STATE.CLAIMABLE)
            {
                return Promise<ShopProduct>.Rejected(new SystemException("DailyRewardProduct is not claimable"));
            }
            // After the state check, the product's token is passed to the token overload, which
            // matches it against the freshly loaded list.
            return Claim(dailyRewardProduct.ActionToken);
        }

        public static IPromise<ShopProduct> Claim(ActionToken actionToken)
        {

            return Get().Then(dailyRewardProducts =>
            {
                ShopProductRef productRefClaim = null;

                for (int i = 0; i < dailyRewardProducts.Count; i++)
                {
                    // Matches on the action_token value; every matching product is consumed, and
                    // the last match supplies the product to unlock.
                    if (dailyRewardProducts[i].ActionToken != null && dailyRewardProducts[i].ActionToken.action_token.Equals(actionToken.action_token))
                    {
                        dailyRewardProducts[i].ConsumeActionToken();
                        productRefClaim = dailyRewardProducts[i].Product;
                    }
                }

                // No product in the list holds this token, for example when it was already
                // consumed, so the claim is logged and rejected.
                if (productRefClaim == null)
                {
                    ShellLog.LogWarning("No DailyRewardProduct was found with this action token");
                    return Promise<ShopProduct>.Rejected(new SystemException("No DailyRewardProduct was found with this action token"));
                }
                else
                {
                    // Unlocks one product with its category, id and quantity; the response token
                    // is consumed and both caches are written only after this succeeds.
                    return ShopController.UnlockShopProduct(productRefClaim.CategoryId, productRefClaim.ProductId, productRefClaim.Quantity).Then(product =>
                    {
                        DailyRewardCheckinResponse checkinResponse = GetCheckinResponse();
                        checkinResponse.ConsumeActionToken();
                        DataCache.CacheOne<DailyRewardCheckinResponse>(CHECK_IN_CACHE_KEY, checkinResponse, writeOnFiles: false);

                        DataCache.CacheList(CACHE_KEY, dailyRewardProducts);

                        return Promise<ShopProduct>.Resolved(product.Product);
                    }).Catch(Promise<ShopProduct>.Rejected);
                }
            });
        }
    }
}
