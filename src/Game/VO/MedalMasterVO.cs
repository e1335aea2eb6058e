using UnityEngine;
using Core;

namespace Game.VO
{
    /// <summary>
    /// メダルマスタVO
    /// </summary>
    public class MedalMasterVO : TrophyMasterVO
    {
		/// <summary>
		/// These constants are storage keys, not master values; renaming them loses the saved
		/// acquired and selected medal codes.
		/// </summary>
		public const string ACQUIRED_MEDAL_CODES	= "MedalMasterVO.ACQUIRED_MEDAL_CODES";
        public const string SELECTED_MEDAL_CODES	= "MedalMasterVO.SELECTED_MEDAL_CODES";

        /// <summary>
        /// データ定義
        /// </summary>
        public struct Data
        {
            /// <summary>
            /// コード
            /// </summary>
            public int      code;

            /// <summary>
            /// 名前
            /// </summary>
            public string   name;

            /// <summary>
            /// x座標
            /// </summary>
            public int      x_coordinate;

            /// <summary>
            /// y座標
            /// </summary>
            public int      y_coordinate;

            /// <summary>
            /// 注釈
            /// </summary>
            public string   note;

	        /// <summary>
	        /// Carried in Data but no accessor in this class reads it.
	        /// </summary>
	        public int      shop_code;

			public int		displayed_order;
		}

        /// <summary>
        /// データ
        /// </summary>
        private MedalMasterVO.Data m_data;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MedalMasterVO(Data data)
        {
            m_data = data;
        }

        /// <summary>
        /// トロフィーの種類
        /// </summary>
        public override int GetTrophyType()
        {
            // Medals are trophy type 3; this value identifies medals to the shared trophy code and
            // must stay distinct from other trophy kinds.
            return 3;
        }

        /// <summary>
        /// プレハブパスの取得
        /// </summary>
        public override string GetPrefabPath()
        {
            // Code is zero-padded to six digits, so code 42 gives
            // Prefab/Gallery/Medals/Medal_000042.
            return "Prefab/Gallery/Medals/Medal_" + Utils.ZeroPadding(GetCode(), 6);
        }

        /// <summary>
        /// アセットバンドル名の取得
        /// </summary>
        public string GetAssetBundleName()
        {
            // Same name as GetListAssetBundleName; medals use one bundle for both the detail and
            // the list view.
            return "gallery/medals/medal_" + Utils.ZeroPadding(GetCode(), 6);
        }

        /// <summary>
        /// アセットバンドル名の取得
        /// </summary>
        public override string GetListAssetBundleName()
        {
            return "gallery/medals/medal_" + Utils.ZeroPadding(GetCode(), 6);
        }

        /// <summary>
        /// リスト用のPrefabのパスを取得する
        /// </summary>
        public override string GetListPrefabPath()
        {
            return "Prefab/Gallery/Medals/Medal_" + Utils.ZeroPadding(GetCode(), 6);
        }

        /// <summary>
        /// コードの取得
        /// </summary>
        public override int GetCode()
        {
            return m_data.code;
        }

        /// <summary>
        /// 名前の取得
        /// </summary>
        public override string GetName()
        {
            return m_data.name;
        }

        /// <summary>
        /// グループ種別の取得
        /// </summary>
        public override int GetGroupType()
        {
            // Medals have no group or level, so both return zero constants.
            return 0;
        }

        /// <summary>
        /// レベルの取得
        /// </summary>
        public override int GetLevel()
        {
            return 0;
        }

	    /// <summary>
	    /// 表示順の取得
	    /// </summary>
		public override int GetDisplayOrder()
		{
			// Sort key comes straight from the master; ties are left to the caller's ordering.
			return m_data.displayed_order;
		}

        /// <summary>
        /// レスポンス
        /// </summary>
        public struct Response
        {
            /// <summary>
            /// マスターデータ
            /// </summary>
            public Data[] medal_masters;
        }
    }
}
