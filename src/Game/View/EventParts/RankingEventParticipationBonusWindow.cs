/*
 * Popup for a ranking event's participation reward. Build creates it from its prefab through
 * BasePopup. SetRankingEventReward fills the description with the localized shop name and picks a
 * coin/gem layout. The close button starts the close animation, and the popup closes with
 * CLOSE_HANDLE once that animation has finished.
 */
using Core;
using Game;
using Game.Model;
using Game.Common;
using Game.VO;
using UnityEngine;
using UnityEngine.UI;
using Game.View.Common;

namespace Game.View.EventParts
{
	/// <summary>
	/// 新ランキングイベント 参加報酬
	/// </summary>
	public class RankingEventParticipationBonusWindow : BasePopup
	{
		[SerializeField] private LocalizeText m_titleText;
		[SerializeField] private LocalizeText m_descriptionText;
		[SerializeField] private GameObject m_coinAndGem;
		[SerializeField] private Text m_coinText;
		[SerializeField] private Text m_gemText;
		[SerializeField] private GameObject m_onlyCoin;
		[SerializeField] private Text m_onlyCoinText;
		[SerializeField] private GameObject m_onlyGem;
		[SerializeField] private Text m_onlyGemText;
		[SerializeField] private Button m_closeButton;


		public static readonly string CLOSE_HANDLE = "CLOSE_HANDLE";
		public static GameObject Build()
		{
			return BasePopup.Build(
				"Prefab/RankingEvent/RankingEventParticipationBonusWindow",
				new BasePopup.Param(true, false, false));
		}


		private RankingEventRewardVO m_rankingEventReward;
		public void SetRankingEventReward(RankingEventRewardVO value)
		{
			m_rankingEventReward = value;

			UpdateUI();
		}
		private void UpdateUI()
		{
			if(m_rankingEventReward == null) return;

			SetText(m_descriptionText, "MAILTITLE_11_IBENTOKAISAITEMPOMEIIBENTOSANKAHOSHU"
					, Core.Utils.GetLocalizationString(m_rankingEventReward.GetShopName()));

			// rewardParamの参加コイン数とフリージェム数を取得して、勝手に表示のモードを切り替えてくれるようにする
			int coin		= m_rankingEventReward.GetCoin();
			int freeGem		= m_rankingEventReward.GetFreeGem();

			// When either amount is positive, exactly one layout is active; for example, 100 coins
			// and 0 gems shows only m_onlyCoin. When both amounts are 0 or less, none of the three
			// layouts is shown.
			SetActive(m_coinAndGem, coin > 0 && freeGem > 0);
			SetActive(m_onlyCoin, coin > 0 && !(freeGem > 0));
			SetActive(m_onlyGem, coin <= 0 && freeGem > 0);

			// All four texts are written whichever layout is active; the hidden ones simply hold
			// values that are not seen.
			SetText(m_coinText, m_rankingEventReward.GetCoin());
			SetText(m_gemText, m_rankingEventReward.GetFreeGem());
			SetText(m_onlyCoinText, m_rankingEventReward.GetCoin());
			SetText(m_onlyGemText, m_rankingEventReward.GetFreeGem());
		}
		protected override void OnSetListeners()
		{
			SetButtonListener(m_closeButton, OnClose);
		}

		/// <summary>
		/// 参加報酬ウィンドウ クローズ
		/// </summary>
		public void OnClose()
		{
			StartCloseAnimation();
		}
		/// <summary>
		/// The actual close happens here rather than in OnClose, which only starts the animation.
		/// </summary>
		protected override void FinishedCloseAnimation()
		{
			Close(CLOSE_HANDLE, true, true);	// 特にreplyで飛んでいくものはないので
		}
	}
}
