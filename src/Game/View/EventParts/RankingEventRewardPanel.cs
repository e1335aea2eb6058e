/*
 * Shows one ranking event result row: a title chosen from the result's ranking type, the rank
 * (when a rank label is bound), and the medal section. When the result has a medal master, its
 * prefab is loaded into m_icon and the "medal got" label is shown. Without one, only the "no
 * medal" label is shown, so exactly one of the two labels is active. SetRankingEventResult stores
 * the result and redraws it; a null result leaves the row unchanged.
 */
using UnityEngine;
using Game.Common;
using Game;
using Game.View;
using Game.View.Common;
using Game.VO;

namespace Game.View.EventParts
{
    public class RankingEventRewardPanel : MyMonoBehaviour
    {
        /// <summary>アイコン</summary>
        [SerializeField]
        private GameObject m_icon;

        /// <summary>タイトル</summary>
        [SerializeField]
        private LocalizeText m_titleText;
        /// <summary>順位</summary>
        [SerializeField]
        private LocalizeTextAndImage m_rankText;

        /// <summary>メダルゲットテキスト</summary>
        [SerializeField]
        private GameObject m_medalGetText;
        /// <summary>メダルなしテキスト</summary>
        [SerializeField]
        private GameObject m_medalNotGet;

        /// <summary>ランキングイベントリザルトVO</summary>
        private RankingEventResultVO m_rankingEventResult;

        /// <summary>
        /// ランキングイベントリザルトVOを設定
        /// </summary>
        /// <param name="value">ランキングイベントリザルトVO</param>
        public void SetRankingEventResult(RankingEventResultVO value)
        {
            m_rankingEventResult = value;
            UpdateUI();
        }

        /// <summary>
        /// UIを更新
        /// </summary>
        private void UpdateUI()
        {
            if(m_rankingEventResult == null)
            {
                return;
            }

            // The title is set from a localization key that RankingEventTypeRankingVO derives from
            // the result's ranking type.
            SetText(m_titleText, RankingEventTypeRankingVO.GetTitleKey(m_rankingEventResult.GetRankingType()));
            if(m_rankText != null)
            {
                m_rankText.SetText(m_rankingEventResult.GetRank());
            }

            // メダル有り
            var medal = m_rankingEventResult.GetMedalMaster();
            // The icon is loaded only when a medal exists. The two SetActive calls below use the
            // same null test, so the labels always match the icon case.
            if(medal != null)
            {
                LoadPrefab(
                    medal.GetPrefabPath(),
                    medal.GetAssetBundleName(),
                    m_icon,
                    true,
                    false
                );
            }

            SetActive(m_medalGetText, medal != null);
            SetActive(m_medalNotGet, medal == null);
        }
    }
}
