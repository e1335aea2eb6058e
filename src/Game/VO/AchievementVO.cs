using UnityEngine;
using UnityEngine.UI;
using System;

namespace Game.VO
{
	/// <summary>
	/// 実績クラス
	/// </summary>
	public class AchievementVO
	{
		/// <summary>
		/// 報酬の種類
		/// </summary>
		public enum RewardType : int
		{
			/// <summary>
			/// The values start at 1, so 0 is not a valid reward type.
			/// </summary>
			Coin = 1,		///< コイン
			Gem,			///< ジェム
			Exp,			///< 経験値
		}

		/// <summary>
		/// 報酬データ保持用構造体
		/// </summary>
		public struct Data
		{
			public int code;	///< 実績コード
			public int progress_count;	///< 実績達成のために必要な項目の現在の数値
			/// <summary>
			/// Only the Data constructor and Received set this field, so an object built from
			/// ResponseData reports not received until Received is called.
			/// </summary>
			public int received;	///< 報酬の受け取り状態(0:未受取り　1:受取り済)

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public Data(int code)
			{
				this.code = code;
				progress_count = 0;
				received = 0;
			}
		}

		/// <summary>
		/// レスポンス保持用構造体
		/// </summary>
		public struct Response
		{
			/// <summary>
			/// The server response lists progress and receivability, but not whether the reward was
			/// already taken.
			/// </summary>
			public ResponseData[] achievements;
		}

		/// <summary>
		/// レスポンスデータ保持用構造体
		/// </summary>
		public struct ResponseData
		{
			/// <summary>
			/// 実績コード
			/// </summary>
			public int code;
			/// <summary>
			/// 項目ごとの達成状況(例、〇〇を▲▲回たおす → ▲▲回の方をカウントする)
			/// </summary>
			public int progress_count;
			/// <summary>
			/// 報酬を受け取れるかどうか
			/// </summary>
			public bool receivable;
		}

		private Data m_data;	///< srever管理のクリエイトデータ
		private bool m_receivable;	///< レスポンス
		private TrophyMasterVO m_trophyMaster; // トロフィーマスターデータ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AchievementVO(Data data)
		{
			m_data = data;
		}
			
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AchievementVO(ResponseData data)
		{
			// The code is set before UpdateData is called, which sets it again, and received stays
			// 0.
			m_data.code = data.code;
			UpdateData(data);
		}

		/// <summary>
		/// サーバー管理データ取得
		/// </summary>
		public AchievementVO.Data GetData()
		{
			return m_data;
		}

		/// <summary>
		/// グループタイプごと、トロフィーレベルの昇順にソートする比較メソッド
		/// </summary>
		public static int Comparison(AchievementVO a, AchievementVO b)
		{
			if (a.GetGroupType () == b.GetGroupType ()) {
				// Subtracting ints is fine while group types and levels are small; without a
				// trophy master both read 0, so such entries sort ahead of positive groups.
				return a.GetLevel () - b.GetLevel ();		
			}
			return a.GetGroupType () - b.GetGroupType ();
		}

		/// <summary>
		/// サーバーから受けたデータの更新
		/// </summary>
		public void UpdateData(Data data)
		{
			m_data = data;
		}


		/// <summary>
		/// ResponceDataの値を更新する
		/// </summary>
		/// <param name="data">Data.</param>
		public void UpdateData(ResponseData data)
		{
			// Leaves received unchanged, so a refresh from the server does not undo a claimed
			// reward.
			m_data.code = data.code;
			m_data.progress_count = data.progress_count;

			m_receivable = data.receivable;
		}


		/// <summary>
		/// 紐付くトロフィーマスターをセットする
		/// </summary>
		public void SetTrophyMaster(TrophyMasterVO value)
		{
			m_trophyMaster = value;
		}

		/// <summary>
		/// 実績コードの取得
		/// </summary>
		/// <returns>実績コード</returns>
		public int GetCode()
		{
			return m_data.code;
		}
		/// <summary>
		/// 項目ごとの達成状況取得
		/// </summary>
		/// <returns>項目ごとの達成状況</returns>
		public int GetProgressCount()
		{
			return m_data.progress_count;
		}

		/// <summary>
		/// 報酬が受け取れるかどうかを判断するメソッド
		/// </summary>
		public bool IsReceivable()
		{
			return m_receivable;
		}

		/// <summary>
		/// 報酬を受け取ったかどうかを判断するメソッド
		/// </summary>
		public bool IsReceived()
		{
			return m_data.received > 0;
		}

		/// <summary>
		/// 進行中を判断する
		/// </summary>
		public bool IsInProgress()
		{
			// An achievement that is not receivable and not received counts as in progress, which
			// includes one with no trophy master.
			return !IsReceivable() && !IsReceived();
		}

		/// <summary>
		/// トロフィーレベルの取得
		/// </summary>
		public int GetLevel()
		{
			if (m_trophyMaster == null) {
				return 0;
			}
			return m_trophyMaster.GetLevel ();
		}

		/// <summary>
		/// トロフィータイプの取得
		/// </summary>
		public int GetTrophyType()
		{
			if (m_trophyMaster == null) {
				return 0;
			}
			return m_trophyMaster.GetTrophyType ();
		}

		/// <summary>
		/// グループタイプの取得
		/// </summary>
		public int GetGroupType()
		{
			if (m_trophyMaster == null) {
				return 0;
			}
			return m_trophyMaster.GetGroupType ();
		}

		/// <summary>
		/// 表示順の取得
		/// </summary>
		public int GetDisplayOrder()
		{
			if (m_trophyMaster == null) {
				return 0;
			}
			return m_trophyMaster.GetDisplayOrder ();
		}

		/// <summary>
		/// はねねこ実績ならtrue
		/// </summary>
		public bool IsCat()
		{
			if (m_trophyMaster == null) {
				return false;
			}
			return m_trophyMaster.IsCat ();
		}

		/// <summary>
		/// 報酬受け取りタブにショップアイコンを表示するかのフラグ取得
		/// </summary>
		public bool IsShopIcon()
		{
			if (m_trophyMaster == null) {
				return false;
			}
			return m_trophyMaster.IsShopIcon ();
		}

		/// <summary>
		/// 実績の画像ファイルパスの取得
		/// </summary>
		public string GetPrefabPath()
		{
			if (m_trophyMaster == null) {
				return string.Empty;
			}
			return m_trophyMaster.GetPrefabPath ();
		}

		/// <summary>
		/// リスト表示で使用するアセットバンドル名の取得
		/// </summary>
		public string GetListAssetBundleName()
		{
			if (m_trophyMaster == null) {
				return string.Empty;
			}
			return m_trophyMaster.GetListAssetBundleName ();
		}

		/// <summary>
		/// リスト表示で使用する画像ファイルパスの取得
		/// </summary>
		public string GetListPrefabPath()
		{
			if (m_trophyMaster == null) {
				return string.Empty;
			}
			return m_trophyMaster.GetListPrefabPath ();
		}
		/// <summary>
		/// 実績名の取得
		/// </summary>
		public string GetName()
		{
			if (m_trophyMaster == null) {
				return string.Empty;
			}
			return m_trophyMaster.GetName ();
		}
		/// <summary>
		/// 実績説明の取得
		/// </summary>
		public string GetAchievementDescription()
		{
			if (m_trophyMaster == null) {
				return string.Empty;
			}
			return m_trophyMaster.GetAchievementDescription ();
		}

		/// <summary>
		/// 報酬コインの取得
		/// </summary>
		public int GetRewardCoin()
		{
			if (m_trophyMaster == null) {
				return 0;
			}
			return m_trophyMaster.GetRewardCoin ();
		}

		/// <summary>
		/// 報酬経験値の取得
		/// </summary>
		public int GetRewardExp()
		{
			if (m_trophyMaster == null) {
				return 0;
			}
			return m_trophyMaster.GetRewardExp ();
		}

		/// <summary>
		/// 報酬無料ジェムの取得
		/// </summary>
		public int GetRewardFreeGem()
		{
			if (m_trophyMaster == null) {
				return 0;
			}
			return m_trophyMaster.GetRewardFreeGem ();
		}

		/// <summary>
		/// 報酬の取得
		/// </summary>
		public int GetReward()
		{
			// Checks coin, then gem, then exp and returns the first non-zero amount, so if several
			// are set only one is returned.
			if(GetRewardCoin() != 0)
			{
				return GetRewardCoin();
			}
			else if(GetRewardFreeGem() != 0)
			{
				return GetRewardFreeGem();
			}
			else if(GetRewardExp() != 0)
			{
				return GetRewardExp();
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// 報酬の種類を取得
		/// </summary>
		public AchievementVO.RewardType GetRewardType()
		{
			// This follows the order of GetReward, coin, then gem, then exp; with no reward at all
			// the type is Exp.
			if(GetRewardCoin() != 0)
			{
				return AchievementVO.RewardType.Coin;
			}
			if(GetRewardFreeGem() != 0)
			{
				return AchievementVO.RewardType.Gem;
			}
			else
			{
				return AchievementVO.RewardType.Exp;
			}
		}

		/// <summary>
		/// 目標の達成値の取得
		/// </summary>
		public int GetTargetCount()
		{
			if (m_trophyMaster == null) {
				return 0;
			}
			return m_trophyMaster.GetTargetCount ();
		}

		/// <summary>
		/// trophyTypeが一致するか調べる
		/// </summary>
		public bool IsMatchTrophyType(int value)
		{
			if (m_trophyMaster == null) {
				return false;
			}
			return m_trophyMaster.IsMatchTrophyType (value);
		}

		/// <summary>
		/// 項目ごとの達成率を取得
		/// </summary>
		/// <returns>Projectの達成率</returns>
		public float GetProgressRate()
		{
			// A target of 0, or no trophy master, gives a rate of 0 rather than a division by
			// zero; the rate can go above 1 if progress passes the target.
			if (GetTargetCount() == 0)
			{
				return 0;
			}
			return (float)GetProgressCount() / (float)GetTargetCount();
		}

		/// <summary>
		/// 受取ったら通す
		/// </summary>
		public void Received()
		{
			m_data.received = 1;
		}

		/// <summary>
		/// achievementIDを取得
		/// </summary>
		public string GetAchievementId()
		{
			if (m_trophyMaster == null) {
				return string.Empty;
			}
			return m_trophyMaster.GetAchievementId();
		}

		/// <summary>
		/// デバッグ用
		/// </summary>
		public override string ToString()
		{
			return "Name:"+GetName()+" ID:"+GetAchievementId()+" Rate:"+GetProgressRate()+" Receivable:"+IsReceivable() + " Received:" + IsReceived();
		}



		/// <summary>
		/// 現在時間から実績が開放済みかを判断する
		/// </summary>
		public bool IsRelease()
		{
			if (m_trophyMaster == null) {
				return false;
			}
			// The time comes from the stored "X-App-Time" value, defaulting to 0, so before it is
			// stored nothing is released unless the start time is 0 or below; long.Parse throws on
			// a value that is not a number.
			long nowTime = long.Parse (GamePrefs.GetString ("X-App-Time", "0"));
			return nowTime >= m_trophyMaster.GetStartTime ();
		}
	}
}
