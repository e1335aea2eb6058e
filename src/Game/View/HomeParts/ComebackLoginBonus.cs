/*
 * Shows the comeback login bonus popup: a title and one item per login day. The items are filled
 * from the reward VO passed to SetReward, so SetReward must come before Open. The item for the
 * current day is remembered. OnTap runs the stored callback once, and only after that item's
 * effect animations have finished. GetTitleString and GetDailyStr are static so the received popup
 * can build the same title.
 */
using Core;
using Game.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.HomeParts
{
	public class ComebackLoginBonus : BasePopup
	{
	#region Properties

		private const string PREFAB_NAME = "Prefab/Common/Window/LoginBonus/ComebackBonus";

		/// <summary>
		/// Indexed by login count. Index 0 is empty, and GetDailyStr returns an empty string for
		/// any count outside 0 to 7.
		/// </summary>
		private static readonly string[] m_daylyStr = {
			"",
			"DAILYBONUS_2_1NICHIME",
			"DAILYBONUS_3_2KAME",
			"DAILYBONUS_4_3KAME",
			"DAILYBONUS_5_4KAME",
			"DAILYBONUS_6_5KAME",
			"DAILYBONUS_7_6KAME",
			"DAILYBONUS_8_7KAME"
		};

		[SerializeField]
		private Text m_title;

		[SerializeField]
		private ComebackLoginBonusItem[] m_bonusItems;

		private VO.SpecialLoginBonusVO m_reward;

		private ComebackLoginBonusItem m_currentRewardItem;
		
		private Callback m_openReceivedCallback;

	#endregion

	#region Methods

		/// <summary>
		/// モジュール化.
		/// </summary>
		public static GameObject Build()
		{
			return BasePopup.Build( ComebackLoginBonus.PREFAB_NAME, new Param( true, false ) );
		}

		/// <summary>
		/// 復帰ボーナス情報をセットする
		/// </summary>
		/// <param name="reward">復帰ボーナス情報.</param>
		public void SetReward( VO.SpecialLoginBonusVO reward )
		{
			m_reward = reward;
		}

		public void SetOpenReceivedCallback( Callback callback )
		{
			m_openReceivedCallback = callback;
		}

		/// <summary>
		/// 復帰ボーナスのタイトル文字列を取得.
		/// </summary>
		public static string GetTitleString( VO.SpecialLoginBonusVO vo )
		{
			string ret = Utils.GetLocalizationString( "DAILYBONUS_25_KAMUBAKKUBONASU" );
			ret += " ";
			ret += Utils.GetLocalizationString( ComebackLoginBonus.GetDailyStr( vo.GetCurrentLoginCount() ) );

			return ret;
		}

		/// <summary>
		/// 開く.
		/// </summary>
		public void Open()
		{
			PlayOpenAnimation();
			SetText( m_title, ComebackLoginBonus.GetTitleString( m_reward ) );

			var loginCount = 1;
			// Items are paired with login counts in array order, starting at 1. The first item
			// shows the reward for count 1, and the item whose count equals the current login
			// count becomes the one OnTap waits on.
			foreach ( var item in m_bonusItems )
			{
				var reward = m_reward.GetReward( loginCount );

				item.Init( reward );

				if ( m_reward.GetCurrentLoginCount() == loginCount )
				{
					m_currentRewardItem = item;
				}

				loginCount++;
			}
		}

		/// <summary>
		/// タップ時.
		/// </summary>
		public void OnTap()
		{
			if ( m_openReceivedCallback == null )
			{
				return;
			}

			// 現在日数のアイテムが有ったら、アニメーションが終わっていなかったら次を表示しない.
			if ( m_currentRewardItem != null && ! m_currentRewardItem.IsAnimationFinished )
			{
				return;
			}

			// Clearing the callback after it runs makes it fire at most once; any later tap
			// returns early.
			m_openReceivedCallback.Invoke();
			m_openReceivedCallback = null;
		}

		/// <summary>
		/// 復帰日数に対応するアイテムを取得する.
		/// </summary>
		public static string GetDailyStr( int day )
		{
			// For example, a count of 3 returns index 3, while 8 or -1 returns an empty string.
			if ( day < 0 || day >= m_daylyStr.Length )
			{
				return "";
			}

			return m_daylyStr[day];
		}

	#endregion	// Methods
	}
}
