using Game.Lib;
using UnityEngine;
using Game.VO;

namespace Game.View.CookingParts
{
    /// <summary>
    /// Base for the cooking screen header; every member is a no-op or returns zero, false or
    /// Vector3.zero until a subclass overrides it.
    /// </summary>
    public class ICookingHeader : Game.Common.MyMonoBehaviour
    {
        public ICookingHeader()
            : base()
        {
        }

        /// <summary>
        /// 今回のお客さんの注文記録を設定する
        /// </summary>
        /// <param name="value">注文記録</param>
        public virtual void SetRecordVO(CookingRecordVO value) { }

        /// <summary>
        /// オンラインかどうか
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetIsOnline(bool value) { }

        /// <summary>
        /// メニュー設定
        /// </summary>
        /// <param name="onMenu">メニューを押した際のコールバック</param>
        public virtual void SetOnMenu(Game.Common.MyMonoBehaviour.Callback onMenu) { }

        /// <summary>
        /// 終了時の設定
        /// </summary>
        /// <param name="onFinish">終了を押した際のコールバック</param>
        public virtual void SetOnFinish(Game.Common.MyMonoBehaviour.Callback onFinish) { }

        /// <summary>
        /// 店の情報設定する
        /// </summary>
        /// <param name="master">店の情報</param>
        public virtual void SetShopLevelMaster(IShopLevelMasterVO master) { }

        /// <summary>
        /// お客さんが現れる
        /// </summary>
        public virtual void AppearedCustomer() { }

        /// <summary>
        /// 注文決定
        /// </summary>
        public virtual void AddPerfect() { }

        /// <summary>
        /// お届け失敗時
        /// </summary>
        public virtual void DeliveryFailed() { }

        /// <summary>
        /// コンボを追加
        /// </summary>
        public virtual void AddCombo() { }

        /// <summary>
        /// 料金が減るポジションを取得する
        /// </summary>
        /// <returns></returns>
        public virtual Vector3 GetComboPosition() { return Vector3.zero; }

        /// <summary>
        /// 料金アイコンの位置を取得
        /// </summary>
        /// <returns></returns>
        public virtual Vector3 GetCoinIconPosition() { return Vector3.zero; }

        /// <summary>
        /// Perfectが出る位置取得
        /// </summary>
        /// <returns></returns>
        public virtual Vector3 GetPerfectPosition() { return Vector3.zero; }

        /// <summary>
        /// Missが出る位置取得
        /// </summary>
        /// <returns></returns>
        public virtual Vector3 GetMissEffectPosition() { return Vector3.zero; }

        /// <summary>
        /// 料金追加
        /// </summary>
        public virtual void AddCoin() { }

        /// <summary>
        /// メニューを開く
        /// </summary>
        public virtual void OnMenu() { }

        /// <summary>
        /// 調理開始時に呼ばれる
        /// </summary>
        public virtual void StartCooking() { }

        /// <summary>
        /// 調理終了時に呼ばれる
        /// </summary>
        public virtual void FinishCooking() { }

        /// <summary>
        /// かかった時間を返す
        /// </summary>
        public virtual float GetClearTime() { return 0.0f; }

        public virtual bool IsTimeUp() { return false; }

    }
}
