/*
 * Holds the active MD collaboration and talks to the collabo API endpoints on its behalf.
 * SetMdCollabo builds an MdCollaboVO from master data. That VO must exist before PressStamp,
 * UnlockStage, StageStatus or CheckReward send anything, because each of them reads its code.
 * Their response handlers then write flags or the stamp count back onto the same VO, and unlock
 * and reward responses also credit coins and gems to the user proxy. Access is serialised by the
 * shared static lock in SetMdCollabo and PressStamp, including PressStamp's response handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Game.Common.Definitions;
using Game.VO;
using UnityEngine;
using UnityEngine.Networking;

namespace Game.Model
{
    public class MdCollaboProxy : BaseProxy
    {
        /// <summary>
        /// Shared by every instance of this proxy. It serialises SetMdCollabo, PressStamp and
        /// PressStamp's success handler, so the handler never sees m_mdCollabo half-built or
        /// swapped.
        /// </summary>
        public static UnityEngine.Object s_sync = new UnityEngine.Object();

        public MdCollaboVO GetMdCollabo()
        {
            return this.m_mdCollabo;
        }

        public bool ExistMdCollabo()
        {
            return !(this.m_mdCollabo == null);
        }

        /// <summary>
        /// False both when no collaboration is set and when the active one belongs to a different
        /// shop.
        /// </summary>
        public bool ExistMdCollabo(int shopCode)
        {
            return this.m_mdCollabo != null && this.m_mdCollabo.GetShopCode() == shopCode;
        }

        /// <summary>
        /// Returns 0 when no collaboration is set, so callers get a number even with no VO.
        /// </summary>
        public int GetMdCollaboCode()
        {
            if (this.m_mdCollabo == null)
            {
                return 0;
            }
            return this.m_mdCollabo.GetCode();
        }

        /// <summary>
        /// Rebuilds the VO from scratch on every call, so state from an earlier collaboration,
        /// including the stamp count, is dropped. An unknown code or a collabo of another type
        /// clears it to null instead.
        /// </summary>
        public void SetMdCollabo(int collaboCode, bool participatingIn, bool unlocked, bool stampable)
        {
            lock (MdCollaboProxy.s_sync)
            {
                MasterProxy masterProxy = base.GetMasterProxy();
                CollaboMasterVO collaboMaster = masterProxy.GetCollaboMaster(collaboCode);
                // Both failure branches leave m_lastShopCode untouched. It still reports the shop
                // of the last valid collaboration after the VO is cleared.
                if (collaboMaster == null)
                {
                    this.m_mdCollabo = null;
                }
                else if (collaboMaster.GetCollaboType() != CollaboMasterVO.CollaboType.MdCollabo)
                {
                    this.m_mdCollabo = null;
                }
                else
                {
                    this.m_mdCollabo = new MdCollaboVO();
                    this.m_mdCollabo.SetCollaboMaster(collaboMaster);
                    this.m_mdCollabo.SetCollaboRewardMasters(masterProxy.GetCollaboRewardMasters(collaboCode));
                    this.m_mdCollabo.SetFoodstuffMasters(masterProxy.GetFoodstuffs(collaboMaster.GetShopCode()));
                    // The level cap is the number of level master rows for the collaboration's
                    // shop. For example, five rows give a maximum level of 5.
                    this.m_mdCollabo.SetLevelMax(masterProxy.GetShopLevelMasters(collaboMaster.GetShopCode()).Count);
                    this.m_mdCollabo.SetParticipatingIn(participatingIn);
                    this.m_mdCollabo.SetUnlocked(unlocked);
                    this.m_mdCollabo.SetStampable(stampable);
                    // Only a successfully built collaboration updates this, which is why
                    // GetLastShopCode can outlive m_mdCollabo.
                    this.m_lastShopCode = collaboMaster.GetShopCode();
                }
            }
        }

        public int GetLastShopCode()
        {
            return this.m_lastShopCode;
        }

        /// <summary>
        /// Does nothing, and never calls complete, when no collaboration is set. Otherwise it posts
        /// the collabo code and shop id and, on success, marks the VO as participating.
        /// </summary>
        public void PressStamp(string shopUniqId, Callback complete = null)
        {
            lock (MdCollaboProxy.s_sync)
            {
                if (!this.ExistMdCollabo())
                {
                    return;
                }
                Hashtable param = new Hashtable
                {
                    {
                        "collabo_code",
                        this.m_mdCollabo.GetCode()
                    },
                    {
                        "shop_uniq_id",
                        shopUniqId
                    }
                };
                // The handler takes the lock again and re-checks existence. SetMdCollabo may have
                // replaced or cleared m_mdCollabo between sending the request and receiving the
                // reply.
                ApiLoader.OnSuccess apiSuccess = delegate (byte[] data)
                {
                    lock (MdCollaboProxy.s_sync)
                    {
                        if (this.ExistMdCollabo())
                        {
                            this.m_mdCollabo.SetParticipatingIn(true);
                            // complete runs inside the lock, so a callback that itself calls
                            // SetMdCollabo or PressStamp is running while the lock is held.
                            this.SafePerform(complete);
                        }
                    }
                };
                string url = "/api/collabos/press_stamp";
                base.LoadInAnotherThread(url, param, apiSuccess, null);
            }
        }

        private string GetWebRequestContents(UnityWebRequest www)
        {
            string text = string.Empty;
            if (www != null)
            {
                text += "(";
                text += "www.error=" + www.error + ",";
                text += "www.isDone=" + www.isDone + ",";
                text += "www.isError=" + www.isError + ",";
                text += "www.responseCode=" + www.responseCode + ",";
                text += "www.uploadProgress" + www.uploadProgress + ",";
                text += "www.uploadedBytes" + www.uploadedBytes + ",";
                text += "www.downloadProgress" + www.downloadProgress + ",";
                text += "www.downloadedBytes" + www.downloadedBytes + ",";
                text += ")";
            }
            return text;
        }

        /// <summary>
        /// Reports error immediately when no collaboration is set. Otherwise error fires on a
        /// transport failure or when the server answers that the stage is still locked.
        /// </summary>
        public void UnlockStage(CallbackOnUnlockStage complete, Callback error)
        {
            if (!this.ExistMdCollabo())
            {
                this.SafePerform(error);
                return;
            }
            Hashtable param = new Hashtable
            {
                {
                    "collabo_code",
                    this.m_mdCollabo.GetCode()
                }
            };
            BaseProxy.onComplete complete2 = delegate (byte[] bytes)
            {
                MdCollaboUnlockStage mdCollaboUnlockStage = BaseProxy.ParseVO<MdCollaboUnlockStage>(bytes, false);
                // The unlock flag is overwritten with the server's answer either way. Rewards are
                // credited to the user before complete receives the same coin and gem amounts.
                if (mdCollaboUnlockStage.collabo.unlocked)
                {
                    this.m_mdCollabo.SetUnlocked(true);
                    this.AddReward(mdCollaboUnlockStage.collabo.rewards.coin, mdCollaboUnlockStage.collabo.rewards.free_gem);
                    if (complete != null)
                    {
                        complete(mdCollaboUnlockStage.collabo.rewards.coin, mdCollaboUnlockStage.collabo.rewards.free_gem);
                    }
                }
                else
                {
                    this.m_mdCollabo.SetUnlocked(false);
                    this.SafePerform(error);
                }
            };
            BaseProxy.onError onError = delegate (UnityWebRequest www)
            {
                this.SafePerform(error);
            };
            string url = "/api/collabos/unlock_stage";
            base.Load(url, param, complete2, onError, 0L);
        }

        /// <summary>
        /// Reports ErrorCode.Unknown when no collaboration is set. A network failure instead
        /// reports the code ApiLoader derives from the request.
        /// </summary>
        public void StageStatus(CallbackOnStageStatus complete, Action<ErrorCode> error)
        {
            if (!this.ExistMdCollabo())
            {
                this.SafePerform<ErrorCode>(error, ErrorCode.Unknown);
                return;
            }
            Hashtable param = new Hashtable
            {
                {
                    "collabo_code",
                    this.m_mdCollabo.GetCode()
                }
            };
            BaseProxy.onComplete complete2 = delegate (byte[] bytes)
            {
                MdCollaboStageStatus mdCollaboStageStatus = BaseProxy.ParseVO<MdCollaboStageStatus>(bytes, false);
                // Level stays 0 when levels is null or no level has earned stars.
                int level = 0;
                if (mdCollaboStageStatus.levels != null)
                {
                    IEnumerable<MdCollaboStageStatusLevel> source = from l in mdCollaboStageStatus.levels.ToList<MdCollaboStageStatusLevel>()
                                                                    where l.earnings_stars > 0
                                                                    select l;
                    // Takes the highest level that has at least one star. For example, levels 1, 2
                    // and 3 with stars 3, 0 and 1 filter down to levels 1 and 3, so level is 3.
                    level = ((source.Count<MdCollaboStageStatusLevel>() == 0) ? 0 : source.OrderByDescending((MdCollaboStageStatusLevel l) => l.level).First<MdCollaboStageStatusLevel>().level);
                }
                // The stamp count is stored on the VO before complete runs, so the callback
                // already sees the new value through GetMdCollabo.
                this.m_mdCollabo.SetStampCount(mdCollaboStageStatus.stamp_count);
                if (complete != null)
                {
                    complete(mdCollaboStageStatus.stamp_updated, mdCollaboStageStatus.stamp_count, level);
                }
            };
            BaseProxy.onError onError = delegate (UnityWebRequest www)
            {
                this.SafePerform<ErrorCode>(error, ApiLoader.GetErrorCode(www));
            };
            string url = "/api/collabos/stage_status";
            base.Load(url, param, complete2, onError, 0L);
        }

        /// <summary>
        /// Collects pending rewards. Each one is credited to the user and paired with its reward
        /// master before the whole list is handed to complete.
        /// </summary>
        public void CheckReward(CallbackOnCheckReward complete, Callback error)
        {
            if (!this.ExistMdCollabo())
            {
                this.SafePerform(error);
                return;
            }
            Hashtable param;
            param = new Hashtable
            {
                {
                    "collabo_code",
                    this.m_mdCollabo.GetCode()
                }
            };
            // Resolved once, before the request is sent, and captured by the success handler.
            MasterProxy masterProxy = base.GetMasterProxy();
            BaseProxy.onComplete complete2 = delegate (byte[] bytes)
            {
                MdCollaboCollectReward mdCollaboCollectReward = BaseProxy.ParseVO<MdCollaboCollectReward>(bytes, false);
                List<MdCollaboReward> list = new List<MdCollaboReward>();
                // Every returned reward is credited as it is iterated, so rewards are applied even
                // when complete is null.
                for (int i = 0; i < mdCollaboCollectReward.collect_rewards.Length; i++)
                {
                    MdCollaboReward mdCollaboReward = mdCollaboCollectReward.collect_rewards[i];
                    this.AddReward(mdCollaboReward.coin, mdCollaboReward.free_gem);
                    // The master is looked up by the reward's code and attached to the same object
                    // that goes into the list.
                    mdCollaboReward.master = masterProxy.GetCollaboRewardMaster(mdCollaboReward.code);
                    list.Add(mdCollaboReward);
                }
                if (complete != null)
                {
                    complete(list);
                }
            };
            BaseProxy.onError onError = delegate (UnityWebRequest www)
            {
                this.SafePerform(error);
            };
            string url = "/api/collabos/check_reward";
            base.Load(url, param, complete2, onError, 0L);
        }

        /// <summary>
        /// Credits coins and free gems to the user held by the global root proxy's user proxy.
        /// </summary>
        private void AddReward(int coin, int freeGem)
        {
            UserProxy userProxy = RootProxy.GetInstance.GetUserProxy();
            userProxy.AddCoinNum(coin);
            userProxy.AddGemNum(freeGem, 0);
        }

        /// <summary>
        /// Plain storage for a shop progress VO. Nothing else in this class reads or changes it.
        /// </summary>
        public void SetShopProgressVO(ShopProgressVO vo)
        {
            this.m_shopProgress = vo;
        }

        public ShopProgressVO GetShopProgressVO()
        {
            return this.m_shopProgress;
        }

        private MdCollaboVO m_mdCollabo;

        private ShopProgressVO m_shopProgress;

        private int m_lastShopCode;

        public delegate void CallbackOnCheckReward(List<MdCollaboReward> rewards);

        /// <summary>
        /// Level is the highest level with stars as computed in StageStatus, or 0 when there is
        /// none.
        /// </summary>
        public delegate void CallbackOnStageStatus(bool stampUpdated, int stampCount, int level);

        public delegate void CallbackOnUnlockStage(int coin, int free_gem);
    }
}
