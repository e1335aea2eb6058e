/*
 * Score bar that fills an image and lights stars according to the score. m_starScores, set by
 * SetStarScores, holds the score thresholds. They pair by index with m_starRates, the fill rate at
 * each star. The fill is mapped within the segment between the neighbouring thresholds, and star i
 * lights once the score reaches threshold i.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using UnityEngine.UI;
using Game.Common;

namespace Game.View.CookingParts
{
    /// <summary>
    /// スコアバー
    /// </summary>
    public class ScoreBar : MyMonoBehaviour
    {
        [SerializeField]
        private Image m_scoreBar;

        [SerializeField]
        private List<GameObject> m_scoreStars;

        [SerializeField]
        private List<float> m_starRates;

        /// <summary>
        /// Thresholds, expected in ascending order so that FindIndex locates the right segment.
        /// </summary>
        private List<int> m_starScores;

        public ScoreBar() { }

        /// <summary>
        /// スコアの変更
        /// </summary>
        public void SetScore(int value)
        {
            // スコアに対応するバーのreateを計算
            float rate = GetScoreBarRate(value);

            SetFillAmount(m_scoreBar, rate);

            SetScoreStar(value);

        }

        public void SetStarScores(List<int> values)
        {
            m_starScores = values;
        }

        /// <summary>
        /// バーのどこまで塗りつぶすかの割合を返す
        /// </summary>
        private float GetScoreBarRate(int value)
        {
            if(m_starScores == null)
            {
                return 0.0f;
            }
            if(m_starRates == null)
            {
                return 0.0f;
            }
            // Scores and rates must pair one to one; a count mismatch leaves the bar empty.
            if (m_starScores.Count != m_starRates.Count)
            {
                return 0.0f;
            }
            // valueが何番目の星になるか
            int index = m_starScores.FindIndex(a => value < a);
            if(index == -1)
            {
                // 見つからない場合は最大
                index = m_starScores.Count - 1;
            }
            // 星の数が1つの場合は、０から最初の星の間だけ使う
            if(index == 0)
            {
                // Below the first threshold the segment runs from score 0 and rate 0 up to the
                // first star.
                return Utils.ConvertValue(value, 0, m_starScores[index], 0.0f, m_starRates[index]);
            }
            return Utils.ConvertValue(value, m_starScores[index - 1], m_starScores[index], m_starRates[index - 1], m_starRates[index]);
        }

        /// <summary>
        /// スコアに応じて星をONにする
        /// </summary>
        private void SetScoreStar(int value)
        {
            if(m_starScores == null)
            {
                return;
            }
            int i = 0;
            foreach (int starScore in m_starScores)
            {
                // Star i is active when the score is at or above threshold i.
                SetActive(GetListItem(m_scoreStars, i), value >= starScore);
                ++i;
            }
        }
    }
}
