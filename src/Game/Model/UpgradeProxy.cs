/*
 * Builds each shop's interior and kitchen (foodstuff and cookware) upgrade entries by merging
 * master data with the player's owned state from UserProxy, and passes upgrade requests on to
 * UserProxy. GetInteriors and GetKitchens clear and refill the shared lists m_interiors and
 * m_kitchens, then link each entry to its neighbours. GetKitchen reads m_kitchens, so it depends
 * on the last GetKitchens call. The returned lists are these same fields, so a later call changes
 * lists that callers already hold. When an upgrade request succeeds or reports "already upgraded",
 * the upgrade is applied locally and its progress saved.
 */
namespace Game.Model
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Core;
    using static Common.Definitions;
    using VO;
    using static VO.ResponseDataElements;

    public class UpgradeProxy : BaseProxy
    {
        public static UpgradeProxy s_instance = null;
        private RootProxy m_rootProxy;
        private MasterProxy m_masterProxy;
        private UserProxy m_userProxy;
        /// <summary>
        /// Reused result list: GetInteriors clears and refills it on every call and returns this
        /// same object.
        /// </summary>
        private List<UpgradeVO> m_interiors = new List<UpgradeVO>();
        /// <summary>
        /// Reused result list shared by GetKitchens, CreateKitchens and GetKitchen.
        /// </summary>
        private List<UpgradeVO> m_kitchens = new List<UpgradeVO>();

        public
        UpgradeProxy()
        {
            SetProxies();
        }

        ~UpgradeProxy()
        {
        }

        private void
        SetProxies()
        {
            m_rootProxy = RootProxy.GetInstance;
            m_masterProxy = m_rootProxy.GetMasterProxy();
            m_userProxy = m_rootProxy.GetUserProxy();
        }

        private List<InteriorVO>
        CreateInteriorVO(int shopCode)
        {
            return m_userProxy.CreateInteriorVO(shopCode);
        }

        private List<KitchenVO>
        CreateFoodVO(int shopCode)
        {
            return m_userProxy.CreateFoodVO(shopCode);
        }

        /// <summary>
        /// The returned lists are discarded; the calls are made only for whatever loading they
        /// cause inside UserProxy.
        /// </summary>
        public void
        PreLoadUpgradeDataFromDB()
        {
            List<ShopMasterVO> list = m_masterProxy.GetShopMasters();
            foreach(var vo in list) {
                int shopCode = vo.GetCode();
                CreateInteriorVO(shopCode);
                CreateFoodVO(shopCode);
            }
        }

        private List<KitchenVO>
        CreateCookwareVO(int shopCode)
        {
            return m_userProxy.CreateCookwareVO(shopCode);
        }

        public Dictionary<int, RecipeMasterVO>
        GetFoodSamples(int shopCode)
        {
            //ベースタイプごとに追加食材の最も多いレシピ(マスター)を取得します。
            List<RecipeMasterVO> list = m_masterProxy.GetRecipes(shopCode);
            Dictionary<int, RecipeMasterVO> dict = new Dictionary<int, RecipeMasterVO>();

            // Because the comparison is strict, the first recipe wins a tie. For base type 2 with
            // recipes of 1 and 3 option foods, the one with 3 is kept.
            foreach(var vo in list) {
                RecipeMasterVO item;
                dict.TryGetValue(vo.GetBaseType(), out item);
                if(item == null || item.GetOptionFoodTypes().Count < vo.GetOptionFoodTypes().Count) {
                    dict[vo.GetBaseType()] = vo;
                }
            }
            return dict;
        }

        public void
        RequestStartUpgrade(UpgradeVO upgrade, Callback complete, Action<ErrorCode> error)
        {
            // After StartUpgrade, an upgrade marked as construction only has its state updated.
            // Any other upgrade is applied at once through Upgrade.
            Action<Upgrade> success = (Upgrade response) => {
                upgrade.StartUpgrade(response.remain_time);
                if(upgrade.IsConstruction()) {
                    m_userProxy.UpdateUpgradeState(upgrade);
                }
                else {
                    Upgrade(upgrade);
                }
                SafePerform(complete);
            };

            Action<ErrorCode> fail = (ErrorCode code) => {
                switch(code) {
                case ErrorCode.Play_StageUpgradingError:
                    {
                        // アップグレード中はサーバから最新アップグレード情報を取得します.
                        RequestUpgradeStatus(
                            upgrade, () => {
                                SafePerform<ErrorCode>(error, code);
                            },
                            (ErrorCode errorCode) => {
                                SafePerform<ErrorCode>(error, code);
                            }
                        );
                    }
                    // Returning here keeps the shared error call below from reporting the same
                    // error twice.
                    return;
                case ErrorCode.Play_StageAlreadyUpgradeError:
                    // The upgrade is applied locally, and the error is still reported to the
                    // caller afterwards.
                    Upgrade(upgrade);
                    break;
                }
                SafePerform<ErrorCode>(error, code);
            };
            m_userProxy.RequestUpgrade(upgrade, success, fail);
        }

        public void
        RequestUpgradeStatus(UpgradeVO upgrade, Callback callback, Action<ErrorCode> error)
        {
            m_userProxy.RequestUpgradeStatus(upgrade, callback, error);
        }

        public void
        Upgrade(UpgradeVO upgrade)
        {
            // Applies the upgrade, refreshes its state, then records one step of shop progress.
            m_userProxy.Upgrade(upgrade);
            m_userProxy.UpdateUpgradeState(upgrade);
            SaveUpgradeProgress(upgrade, 1);
        }

        public void
        NoTimeUpgrade(UpgradeVO vo, Callback callback, Action<ErrorCode> error)
        {
            m_userProxy.RequestNoTimeUpgrade(
                vo,
                () => {
                    // On success the upgrade is applied locally the same way as after a timed
                    // upgrade; errors go to the caller unchanged.
                    Upgrade(vo);
                    SafePerform(callback);
                },
                error
            );
        }

        private void
        SaveUpgradeProgress(UpgradeVO upgrade, int advance)
        {
            if(upgrade == null) {
                return;
            }
            // Anything that is not an interior is saved as kitchen progress.
            if(upgrade.IsInterior()) {
                m_userProxy.SaveInteriorUpgradeProgress(upgrade.GetShopCode(), advance);
            }
            else {
                m_userProxy.SaveKitchenUpgradeProgress(upgrade.GetShopCode(), advance);
            }
        }

        // 有効なインテリア情報を返します.
        public List<UpgradeVO>
        GetCurrentInteriors(ShopLevelMasterVO shop)
        {
            List<UpgradeVO> list = GetInteriors(shop);
            return list.FindAll(a => a.IsEnable());
        }

        // レベル順に並んだインテリア情報を返します.
        public List<UpgradeVO>
        GetInteriors(ShopLevelMasterVO shop)
        {
            // The list is cleared before the null check, so a null shop returns an empty list and
            // any earlier returned list is emptied too.
            m_interiors.Clear();

            if(shop == null) {
                return m_interiors;
            }

            int shopCode = shop.GetShopCode();
            List<InteriorVO> interiors = CreateInteriorVO(shopCode);
            List<InteriorMasterVO> masters = m_masterProxy.GetInteriors(shopCode);

            foreach(var vo in masters) {
                // Each master entry (position, level) is paired with the owned interior at the
                // same position and level. A match becomes an entry that is enabled only if its
                // level is reached. No match gives a disabled placeholder with zero progress.
                InteriorVO enableVO = GetEnableUpgradeInterior(interiors, vo.GetPosition(), vo.GetLevel());
                if(enableVO != null) {
                    enableVO.MasterVO = vo;
                    enableVO.SetShopMasterVO = m_masterProxy.GetShopMaster(enableVO.GetShopCode());
                    enableVO.SetEnable(IsReachingUpgradeLevel(enableVO, shop));
                    m_interiors.Add(enableVO);
                }
                else {
                    InteriorVO.Data data = new InteriorVO.Data();
                    data.level = vo.GetLevel();
                    data.position = vo.GetPosition();
                    data.on_upgraded_at = 0;
                    data.is_construction = 0;
                    data.shop_code = shopCode;
                    data.remain_time = 0;
                    InteriorVO upgrade = new InteriorVO(data);
                    upgrade.MasterVO = vo;
                    upgrade.SetShopMasterVO = m_masterProxy.GetShopMaster(upgrade.GetShopCode());
                    upgrade.SetEnable(false);
                    m_interiors.Add(upgrade);
                }
            }

            // Linking runs only after every entry has been added, so each entry can find both
            // neighbours.
            foreach(InteriorVO interior in m_interiors) {
                SetPreAndNextInterior(interior);
            }

            return m_interiors;
        }

        private InteriorVO
        GetEnableUpgradeInterior(List<InteriorVO> list, int position, int level)
        {
            // Only the first owned entry at a position is checked. If its level differs, the
            // search stops and null is returned.
            foreach(var vo in list) {
                if(vo.GetPosition() == position) {
                    if(vo.GetLevel() == level) {
                        return vo;
                    }
                    break;
                }
            }

            return null;
        }

        /// レベルアップ可能か調べます。
        /// <param name="vo">レベルアップ情報</param>
        /// <returns>レベルアップ可能ならtrue</returns>
        private bool
        IsReachingUpgradeLevel(InteriorVO vo, ShopLevelMasterVO shop)
        {
            UpgradeMasterVO masterVO = vo.GetUpgradeMasterVO();
            if(masterVO == null) {
                return false;
            }
            // The comparison is strict: with a required clear level of 3, shop level 3 gives false
            // and shop level 4 gives true.
            return masterVO.GetRequireClearLevel() < shop.GetLevel();
        }

        /// レベルアップ可能か調べます。
        /// <param name="vo">レベルアップ情報</param>
        /// <param name="shop">ショップマスタ情報</param>
        /// <returns>レベルアップ可能ならtrue</returns>
        private bool
        IsReachingUpgradeLevel(KitchenVO vo, ShopLevelMasterVO shop)
        {
            KitchenMasterVO masterVO = null;
            if(vo.IsFood()) {
                masterVO = m_masterProxy.GetFoodstuffTheType(vo.GetShopCode(), vo.GetBaseType(), vo.GetLevel());
            }
            else {
                masterVO = m_masterProxy.GetCookware(vo.GetShopCode(), vo.GetBaseType(), vo.GetLevel());
            }
            if(masterVO == null) {
                return false;
            }
            // Bonus items count as reached whatever the shop level.
            if(masterVO.IsBonus()) {
                return true;
            }
            return masterVO.GetRequireClearLevel() < shop.GetLevel();
        }

        /// <summary>
        /// Appends to m_kitchens without clearing it; GetKitchens clears the list once and then
        /// calls this twice. Each call relinks everything in the list, including entries from an
        /// earlier call.
        /// </summary>
        public List<UpgradeVO>
        CreateKitchens(ShopLevelMasterVO shop, List<KitchenMasterVO> masters, List<KitchenVO> kitchens)
        {
            int shopCode = shop.GetShopCode();
            foreach(var vo in masters) {
                KitchenVO kitchen = GetEnableUpgradeKitchen(kitchens, vo.GetBaseType(), vo.GetLevel());

                if(kitchen != null) {
                    kitchen.SetMasterVO(vo);
                    kitchen.SetShopMasterVO = m_masterProxy.GetShopMaster(shopCode);
                    kitchen.SetEnable(IsReachingUpgradeLevel(kitchen, shop));
                    // Owned kitchens are shown; placeholders below are hidden and disabled.
                    kitchen.SetShowKitchen(true);
                    m_kitchens.Add(kitchen);
                }
                else {
                    // tmp is filled without new, so every field of Data must be assigned before
                    // the constructor call, and a field added to Data needs a line here.
                    KitchenVO.Data tmp;
                    tmp.level = vo.GetLevel();
                    tmp.type = vo.GetBaseType();
                    tmp.on_upgraded_at = 0;
                    tmp.is_construction = 0;
                    tmp.cook_count = 0;
                    tmp.shop_code = shopCode;
                    kitchen = new KitchenVO(tmp);
                    kitchen.SetMasterVO(vo);
                    kitchen.SetShopMasterVO = m_masterProxy.GetShopMaster(shopCode);
                    kitchen.SetEnable(false);
                    kitchen.SetShowKitchen(false);
                    m_kitchens.Add(kitchen);
                }
            }

            foreach(KitchenVO kitchen in m_kitchens) {
                SetNextKitchen(kitchen);
            }

            return m_kitchens;
        }

        public KitchenVO
        GetKitchen(ShopLevelMasterVO shop, int code, int level)
        {
            // Searches only the list from the last GetKitchens call, by code and level, and
            // returns null when nothing matches.
            foreach(KitchenVO vo in m_kitchens) {
                if(vo.GetCode() == code && vo.GetLevel() == level) {
                    return vo;
                }
            }
            return null;
        }

        private KitchenVO
        GetEnableUpgradeKitchen(List<KitchenVO> list, int code, int level)
        {
            // Same rule as GetEnableUpgradeInterior: only the first owned entry of a base type is
            // checked, and a level mismatch ends the search.
            foreach(var vo in list) {
                if(vo.GetBaseType() == code) {
                    if(vo.GetLevel() == level) {
                        return vo;
                    }
                    break;
                }
            }

            return null;
        }

        private void
        SetNextKitchen(KitchenVO target)
        {
            foreach(KitchenVO kitchen in m_kitchens) {
                // The entry whose code is one lower and of the same kind (food or cookware) gets
                // target as its next. For a target with code 12, the entry with code 11 points to
                // it.
                if(kitchen.GetCode() == target.GetCode() - 1 && kitchen.IsFood() == target.IsFood()) {
                    kitchen.SetNext(target);
                }
            }
        }

        // 食材とキッチンの情報をまとめて返します.
        public List<UpgradeVO>
        GetKitchens(ShopLevelMasterVO shop)
        {
            m_kitchens.Clear();

            if(shop == null) {
                return m_kitchens;
            }

            int shopCode = shop.GetShopCode();

            // Foodstuffs go in first and cookware after them, both into the same list.
            CreateKitchens(
                shop,
                m_masterProxy.GetFoodstuffs(shopCode).ConvertAll(value => (KitchenMasterVO)value),
                CreateFoodVO(shopCode)
            );
            CreateKitchens(
                shop,
                m_masterProxy.GetCookwares(shopCode).ConvertAll(value => (KitchenMasterVO)value),
                CreateCookwareVO(shopCode)
            );

            return m_kitchens;
        }

        private void
        SetPreAndNextInterior(InteriorVO interior)
        {
            if(interior == null) {
                return;
            }
            // Only entries with the same shop and position are compared. For a level-2 interior,
            // level 1 becomes Pre and level 3 becomes Next, and the loop stops once both are
            // found.
            foreach(InteriorVO work in m_interiors) {
                if(interior.GetShopCode() != work.GetShopCode()) {
                    continue;
                }

                if(interior.GetPosition() != work.GetPosition()) {
                    continue;
                }

                if(interior.GetLevel() == work.GetLevel() + 1) {
                    interior.PreInteriorVO = work;
                }
                else if(interior.GetLevel() == work.GetLevel() - 1) {
                    interior.NextInteriorVO = work;
                }

                if(interior.PreInteriorVO != null && interior.NextInteriorVO != null) {
                    break;
                }
            }
        }

        public List<ShopProgressVO>
        GetShopProgresses()
        {
            // This and the later members pass calls straight to UserProxy.
            return m_userProxy.GetShopProgresses();
        }

        public ShopProgressVO
        GetShopProgressVO(int shopCode)
        {
            List<ShopProgressVO> list = GetShopProgresses();
            // Linear search by shop code; returns null when the shop has no progress entry.
            foreach(var vo in list) {
                if(vo.GetShopCode() == shopCode) {
                    return vo;
                }
            }
            return null;
        }

        public List<ShopLevelProgressVO>
        GetShopLevelProgresses(int shopCode)
        {
            return m_userProxy.GetShopLevelProgresses(shopCode);
        }

        public List<FriendVO>
        GetFriends()
        {
            return m_userProxy.GetFriends();
        }

        public ShopLevelProgressVO
        GetShopLevelProgress(int shopCode, int level)
        {
            return m_userProxy.GetShopLevelProgress(shopCode, level);
        }

        public void
        ConfirmLevel(int shopCode)
        {
            m_userProxy.ConfirmLevel(shopCode);
        }
    }
}
