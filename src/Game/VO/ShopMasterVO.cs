/*
 * Wraps one shop (tenant) row: name, description, stage type, unlock conditions such as player
 * level, recharge food and force-unlock gem price, plus BGM code and release time. Besides the
 * field getters, it derives a text style from hard-coded shop codes and builds asset bundle and
 * prefab names from the zero-padded shop code. RankingEventMasterVO and RecipeMasterVO hold a
 * reference to it that is set from outside.
 */
using System;

using UnityEngine;

using Core;


namespace Game.VO
{
    public class ShopMasterVO
    {
        /// <summary>
        /// 全店舗ランキングの時
        /// </summary>
        public static readonly int TOTAL_SHOP_CODE = 0;

        /// <summary>
        /// Fixed text paired with TOTAL_SHOP_CODE, returned exactly as written in this class.
        /// </summary>
        public static readonly string TOTAL_SHOP_NAME = "RANKING_14_ZENTAIRANKINGU";

        /// <summary>
        /// Values mirror stage_type. A value other than 1 or 2 makes both IsNormal and IsCollabo
        /// false.
        /// </summary>
        public enum StageType
        {
            NORMAL = 1,     // 通常ステージMY_001、MY_002
            COLLABO = 2,    // コラボステージMY_016、MY_018
        }

        // 店舗説明テキストのスタイル（テキストサイズ、文字詰め関係）
        public enum ShopStyle
        {
            JAPANESE = 0,   // 日系
            CHINESE = 1,    // 中華系
            EUROPEAN = 2,   // ヨーロッパ系
            OTHER = 3,      // その他
        }

        [Serializable]
        public struct Data
        {
            public int code;
            public string name; // デフォルトのロケール設定を使用すること
            public string shop_type;
            public string description; // デフォルトのロケール設定を使用すること
            public string note;
            public int stage_type;   // 1:通常ステージ（MY001もしくはCWやMV001）、2:コラボステージ
            public int area_code;  // エリアコード
            public int require_player_level; // 一般プレイヤー開放条件「プレイヤーレベル」
            public int price_coin; // コイン解放金額 未使用
            public int price_gem; // ジェム解放金額 未使用
            public int cashback_gem; // 購入後限定ガチャストア解放時ジェムキャッシュバック金額 未使用
            public int recharge_food_type; //食材タイプ
            public int recharge_amount; //食材数
            public int recharge_price; // チャージ価格
            public int bonus_unlock_level; // 推し店舗の解放条件は「下記各店舗レベル到達」で固定
            public int force_unlock_price; // 開放条件を満たしていないテナントを強制解放できる場合のジェム消費量
            public int assets_file_size; // 次の最新バージョンまで実装後、ある店舗に必要なファイルサイズ
            public int bgm_code; // 店舗に適したBGMコード
            public long start_utime; // 解放日時
        }

        [Serializable]
        public struct Response
        {
            public Data[] shop_masters;
        }

        private Data m_data;

		public ShopMasterVO(Data data = default(Data))
        {
            m_data = data;
        }

        //
        // 店舗コード
        //
        public int GetCode()
        {
            return m_data.code;
        }

        //
        // テナントタイプ
        //
        public string GetShopType()
        {
            return m_data.shop_type;
        }

        /// <summary>
        /// ステージの種別を取得
        /// </summary>
        public int GetStageType()
        {
            return m_data.stage_type;
        }

        /// <summary>
        /// 通常ステージか？
        /// </summary>
        public bool IsNormal()
        {
            return (m_data.stage_type == (int)StageType.NORMAL);
        }

        /// <summary>
        /// コラボステージか？
        /// </summary>
        public bool IsCollabo()
        {
            return (m_data.stage_type == (int)StageType.COLLABO);
        }

        /// <summary>
        /// ステージ(テナント)の雰囲気を取得
        /// </summary>
        public ShopStyle GetShopStyle()
        {
            // The style comes from the shop code, not from any field. Codes 2–3 are JAPANESE, 4–6,
            // 9 and 10 are EUROPEAN, 7–8 are CHINESE, and every other code, including 0 and 1, is
            // OTHER. A new shop needs a case here to get a non-default style.
            var shopCode = GetCode();
            switch (shopCode)
            {
                case 2: case 3: 
                    return ShopStyle.JAPANESE;
                case 4: case 5: case 6: case 9: case 10:
                    return ShopStyle.EUROPEAN;
                case 7: case 8:
                    return ShopStyle.CHINESE;
                default:
                    return ShopStyle.OTHER;
            }
        }

        //
        // 一般プレイヤー開放条件
        //
        public int GetRequirePlayerLevel()
        {
            return m_data.require_player_level;
        }

        //
        // プレイヤー初期開放店舗かどうか
        //
        public bool IsDefaultOpen()
        {
            // A required level of 0 marks a shop as open from the start.
            return (GetRequirePlayerLevel() == 0);
        }

        //
        // 指定したプレイヤーレベルより開放店舗かどうか
        //
        public bool OverRequirePlayerLevel(int level)
        {
            // Inclusive: a shop requiring level 5 is open at player level 5.
            return (GetRequirePlayerLevel() <= level);

        }

        //
        // 店舗名選択条件
        //
        public string GetShopName()
        {
            return m_data.name;
        }

        /// <summary>
        /// チャージ価格を取得
        /// </summary>
        public int GetRechargePrice()
        {
            return m_data.recharge_price;
        }

        /// <summary>
        /// 概要を取得
        /// </summary>
        public string GetDescription()
        {
            return m_data.description;
        }

        /// <summary>
        /// 開放に必要な材料数を取得
        /// </summary>
        public int GetRechargeAmount()
        {
            return m_data.recharge_amount;
        }

        /// <summary>
        /// 開放に必要な食材タイプを取得
        /// </summary>
        public int GetRechargeFoodType()
        {
            return m_data.recharge_food_type;
        }

        /// <summary>
        /// 強制解放に必要なジェム数を返す
        /// </summary>
        public int GetForceUnlockPrice()
        {
            return m_data.force_unlock_price;
        }
        
        //
        // コイン解放金額
        //
        public int GetPriceCoin()
        {
            return m_data.price_coin;
        }

        //
        // ジェム解放金額
        //
        public int GetPriceGem()
        {
            return m_data.price_gem;
        }

        //
        // 購入後限定ガチャストア解放時ジェムキャッシュバック金額
        //
        public int GetCashbackGem()
        {
            return m_data.cashback_gem;
        }

        //
        // 次の最新バージョンまで実装後、ある店舗に必要なファイルサイズ
        //
        public int GetAssetsFileSize()
        {
            return m_data.assets_file_size;
        }

        public int GetBgmCode()
        {
            return m_data.bgm_code;
        }

        // 店舗レベルの選択画面に使うSprite
        public string GetSpriteAssetBundleName(int level)
        {
            // For example, shop 3 at level 2 gives sprite/home/shop_icon/03_02.hd, with both
            // numbers padded to two digits.
            return 	"sprite/home/shop_icon/" + // プレフィックス
            GetCode().ZeroPadding(2) + "_" + // 1 ～ 2桁目 店舗コード
            level.ZeroPadding(2) +		//3 ～ 4桁目 店舗レベル
            ".hd";						//拡張子（テクスチャの場合の指定方法）
        }

        // アセットバンドル名
        public string GetAssetBundle()
        {
            // Same name ShopIconMasterVO.GetListAssetBundleName builds for an icon of this shop.
            return "shop_icon/" + GetCode().ZeroPadding(2);
        }

        // アセットバンドル名
        // モジュールprefabが格納されているアセットバンドル名
        private string GetSelectLevelAssetBundle(int level)
        {
            // This and the next three private helpers take level but do not use it, and return the
            // same name as GetAssetBundle.
            return "shop_icon/" + GetCode().ZeroPadding(2);
        }

        // アセットバンドル名
        // モジュールprefabが格納されているアセットバンドル名
        private string GetOpenShopAssetBundle(int level)
        {
            return "shop_icon/" + GetCode().ZeroPadding(2);
        }

        // アセットバンドル名
        // モジュールprefabが格納されているアセットバンドル名
        private string GetGalleryAssetBundle(int level)
        {
            return "shop_icon/" + GetCode().ZeroPadding(2);
        }

        // アセットバンドル名
        // モジュールprefabが格納されているアセットバンドル名
        private string GetHomeAssetBundle(int level)
        {
            return "shop_icon/" + GetCode().ZeroPadding(2);
        }

        /// <summary>
        /// リザルトのPrefabの名前を取得
        /// </summary>
        public string GetResultPrefabName(
            int level = 1             // 店舗クリアのレベル
        )
        {
            // For example, shop 4 with the default level 1 gives
            // Prefab/Gallery/ShopIcons/Shop_List_04_01. That is the path
            // ShopIconMasterVO.GetListPrefabPath builds for the same shop and level.
            var path = "Prefab/Gallery/ShopIcons/";
            return path +
                   "Shop_List_" +			    //プレフィックス
                   GetCode().ZeroPadding(2) +	//1 ～ 2桁目		//店舗コード
                   "_" +
                   level.ZeroPadding(2);		//3 ～ 4桁目		//カテゴリーコード
        }

        /// <summary>
        /// 登場開始日時取得
        /// </summary>
        /// <returns>登場開始日時</returns>
        public long GetStartTime()
        {
            // Returns the raw start_utime; no local-time formatting is done here, unlike the date
            // helpers in RankingEventMasterVO.
            return m_data.start_utime;
        }
    }
}
