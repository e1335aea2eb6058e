/*
 * Holds the active collaboration taken from master data and asks the server which collaboration
 * rewards were collected. Initialize must run first: it sets ShopCode and CollaboVO only for an
 * NmCollabo master record, and clears both otherwise. RequestCheckReward sends CollaboCode, builds
 * reward VOs joined with their master rows, credits coins and free gems to the user proxy, then
 * hands the list to the callback.
 */
using System.Collections;
using System.Collections.Generic;
using Game;
using Game.VO;
using static Game.VO.ResponseDataElements;

namespace Game.Model
{
    public class CollaboProxy : BaseProxy
    {
        public VO.CollaboVO CollaboVO { get; private set; }

        /// <summary>
        /// Returns 0 when no collaboration is set, so a request made before Initialize, or after a
        /// failed lookup, sends collabo_code 0.
        /// </summary>
        public int CollaboCode { get { return CollaboVO != null ? CollaboVO.GetCode() : 0; } }

        public int CollaboShopCode { get { return CollaboVO != null ? CollaboVO.GetShopCode() : 0; } }

        public bool ExistCollabo { get { return CollaboVO != null; } }

        /// <summary>
        /// 引数で指定されたお店がコラボ中かどうか
        /// </summary>
        public bool IsCollabo(int shopCode)
        {
            // With no collaboration ShopCode is 0, so passing 0 also returns true.
            return this.ShopCode == shopCode;
        }

        /// <summary>
        /// コラボ中のお店コード
        /// コラボしていない場合は「0」
        /// </summary>
        public int ShopCode { get; private set; }

        public void Initialize(int collaboCode)
        {
            var masterProxy = this.GetMasterProxy();
            var collaboMaster = masterProxy.GetCollaboMaster(collaboCode);

            // A missing master record or any other collaboration type leaves the proxy with no
            // collaboration.
            if (collaboMaster != null && collaboMaster.GetCollaboType() == CollaboMasterVO.CollaboType.NmCollabo)
            {
                this.ShopCode = collaboMaster.GetShopCode();
                this.CollaboVO = new CollaboVO();
                // The foodstuffs and the shop level master count are looked up with the ShopCode
                // set just above.
                this.CollaboVO.Initialize(collaboMaster
                    , masterProxy.GetCollaboRewardMasters(collaboCode)
                    , masterProxy.GetFoodstuffs(this.ShopCode)
                    , masterProxy.GetShopLevelMasters(this.ShopCode).Count);
            }
            else
            {
                this.ShopCode = 0;
                this.CollaboVO = null;
            }
        }

        public void RequestCheckReward(System.Action<List<CollaboRewardVO>> complete, System.Action<ErrorCode> error)
        {
            var values = new Hashtable() { { "collabo_code", this.CollaboCode } };

            this.Load("/api/collabos/check_reward", values, (bytes) =>
            {
                var res = ParseVO<CollaboCollectReward>(bytes);
                // A null reward list gives the callback null, not an empty list, and credits
                // nothing.
                if (res.collect_rewards == null)
                {
                    this.SafePerform(complete, null);
                    return;
                }

                var result = new List<CollaboRewardVO>();
                foreach (var data in res.collect_rewards)
                {
                    var vo = new CollaboRewardVO(data);
                    vo.SetCollaboRewardMaster(this.GetMasterProxy().GetCollaboRewardMaster(vo.GetCode()));
                    result.Add(vo);

                    var userProxy = this.GetUserProxy();
                    // Currency is added for each reward as it is read, before complete runs.
                    userProxy.AddCoinNum(vo.GetCoin());
                    userProxy.AddGemNum(vo.GetFreeGem());
                }

                this.SafePerform(complete, result);

            }, (www) =>
            {
                // On failure the response is turned into an ErrorCode and complete is not called.
                this.SafePerform(error, ApiLoader.GetErrorCode(www));
            });
        }
    }
}
