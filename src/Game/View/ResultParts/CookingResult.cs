/*
 * A result popup that runs in two phases tracked by m_sequence. SetRecord, SetUser and
 * SetNextOpenStage come before Open. In the score phase, Open shows the star panel and the open
 * animation. When that ends, the counters run and the star animation plays, after which
 * FinishResultStar shows the share buttons and allows closing. The first close tap moves to the
 * experience phase, restarts the window animation and fills the experience gauge. Gauge overflow
 * raises the rank-up handle, and the outside code reports back through FinishedUserRankupEffect
 * and FinishedGetNewStageEffect. A later close tap stops the gauge and closes with the OK
 * listener.
 */
using Game.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.ResultParts
{
    public class CookingResult : Game.Common.BasePopup
    {
        [SerializeField]
        ResultStar m_resultStar;

        [SerializeField]
        ResultStar m_collaboResultStar;

        [SerializeField]
        Common.CountUp m_scoreText;

        [SerializeField]
        Common.CountUp m_coinText;

        [SerializeField]
        Common.CountUp m_coinScoreText;

        [SerializeField]
        Common.CountUp m_comboText;

        [SerializeField]
        Common.CountUp m_comboScoreText;

        [SerializeField]
        Common.CountUp m_perfectText;

        [SerializeField]
        Common.CountUp m_perfectScoreText;
        
        [SerializeField]
        Text m_playerRank;

        [SerializeField]
        Text m_nextRankExp;

        [SerializeField]
        Transform m_nextOpenStageIconParent;

        [SerializeField]
        GameObject m_nextOpenStageEffect;

        [SerializeField]
        Common.AutoGauge m_expGauge;

        [SerializeField]
        GameObject m_shareButtons;

        [SerializeField]
        UnityEngine.UI.Button m_facebookButton;

        [SerializeField]
        UnityEngine.UI.Button m_twitterButton;

        [SerializeField]
        UnityEngine.UI.Button m_lineButton;

        [SerializeField]
        UnityEngine.UI.Button m_movieButton;

        [SerializeField]
        GameObject m_facebookGemIcon;

        [SerializeField]
        GameObject m_twitterGemIcon;

        [SerializeField]
        GameObject m_lineGemIcon;

        [SerializeField]
        GameObject m_movieGemIcon;

        [SerializeField]
        GameObject m_rankupReward;

        /// <summary>
        /// Handle names are keys passed to Call and GetListener to reach listeners registered by
        /// the caller.
        /// </summary>
        public static readonly string OK_HANDLE = "ok";

        public static readonly string USER_RANK_UP_HANDLE = "user_rank_up";

        public static readonly string GET_NEW_STAGE_HANDLE = "get_new_stage";

        public static readonly string FACEBOOK_HANDLE = "facebook";

        public static readonly string TWITTER_HANDLE = "twitter";

        public static readonly string LINE_HANDLE = "line";

        public static readonly string MOVIE_HANDLE = "movie";

        public static readonly string FINISH_STAR_EFFECT_HANDLE = "FINISH_STAR_EFFECT_HANDLE";

        VO.CookingRecordVO m_record;

        VO.UserVO m_user;

        /// <summary>
        /// Starts as SCORE_RESULT, the first enum value.
        /// </summary>
        ResultSequence m_sequence;

        /// <summary>
        /// This flag and the next one block the second close tap while a rank-up or new-stage
        /// effect is still pending.
        /// </summary>
        bool m_isRankupEffect;

        bool m_isGetNewStageEffect;

        /// <summary>
        /// Set by FinishResultStar; the first close tap is ignored until then.
        /// </summary>
        bool m_finishedStarEffect;

        enum ResultSequence
        {
            SCORE_RESULT,

            EXP_RESULT
        }

        VO.ShopMasterVO m_nextOpenShop;

        public static void PreBuild()
        {
            Cache("Prefab/Result/Result");
        }

        public static GameObject Build()
        {
            return BuildNonModal("Prefab/Result/Result", true, false);
        }

        /// <summary>
        /// record must not be null, because its collaboration flags are read at once.
        /// </summary>
        public void SetRecord(VO.CookingRecordVO record)
        {
            m_record = record;

            // コラボステージ、Mdコラボステージはムービーボタン非表示
            if (m_record.IsMdCollabo() || m_record.IsCollabo())
            {
                SetActive(m_movieButton, false);
            }
        }

        public void SetUser(VO.UserVO value)
        {
            m_user = value;
        }

        /// <summary>
        /// m_user must already be set. At max level both the stage effect and the rank-up reward
        /// are hidden. Without a shop to open, only the reward is shown. With a shop and isOnline
        /// true, the stage icon starts loading. With a shop while offline, neither object is
        /// changed here.
        /// </summary>
        public void SetNextOpenStage(VO.ShopMasterVO v, bool isOnline)
        {
            m_nextOpenShop = v;

            // 最大レベルの場合
            if (m_user.IsMaxLevel())
            {
                SetActive(m_nextOpenStageEffect, false);
                SetActive(m_rankupReward, false);
            }
            else
            {
                // ショップが開放されていなければレベルボーナス表示
                if (m_nextOpenShop == null)
                {
                    SetActive(m_nextOpenStageEffect, false);
                    SetActive(m_rankupReward, true);
                    return;
                }

                // 通信中であれば先に新規ステージ獲得エフェクト作成
                if (isOnline)
                {
                    CreateNextOpenStage();
                }                
            }
        }

        void CreateNextOpenStage()
        {
            SetActive(m_rankupReward, false);
            SetActive(m_nextOpenStageEffect, true);

            string shopAssetBundle = m_nextOpenShop.GetAssetBundle();
            string resultPrefabName = m_nextOpenShop.GetResultPrefabName(1);

            // Loads the shop's result prefab, variant 1, from its asset bundle under
            // m_nextOpenStageIconParent, keeping the prefab's original position.
            Assets.AssetBundlesStorehouse.AsyncLoad async = new Assets.AssetBundlesStorehouse.AsyncLoad(
                LoadedNextOpenStage,
                shopAssetBundle,
                resultPrefabName);
            
            async.originalPosition = true;
            async.parent = m_nextOpenStageIconParent;
            
            Assets.AssetBundlesStorehouse.GetInstance.LoadAndGetGameObjectAsync(async, false);
        }

        void LoadedNextOpenStage(Dictionary<string, GameObject> gameObjects)
        {
            // does nothing
        }

        protected override void OnSetListeners()
        {
            SetButtonListener(m_facebookButton, OnShareFacebook);
            SetButtonListener(m_twitterButton, OnShareTwitter);
            SetButtonListener(m_lineButton, OnShareLine);
            SetButtonListener(m_movieButton, OnShareMovie);
        }

        /// <summary>
        /// Both star panels are hidden first, and then only the collaboration or the normal one is
        /// shown, with FinishResultStar registered as its finish callback.
        /// </summary>
        public void Open()
        {
            SetActive(m_shareButtons, false);
            SetActive(m_resultStar, false);
            SetActive(m_collaboResultStar, false);

            UpdateSnsGemIcon();

            ResultStar resultStar = m_record.IsCollabo() ? m_collaboResultStar : m_resultStar;

            SetActive(resultStar, true);
            resultStar.SetOnFinish(FinishResultStar);
            resultStar.SetRecord(m_record);
            transform.localPosition = Vector3.zero;
            PlayOpenAnimation();
        }

        public void UpdateSnsGemIcon()
        {
            // Each gem icon is shown unless its share-bonus preference is stored as false; a
            // missing key counts as true.
            SetActive(m_facebookGemIcon, GamePrefs.GetBool(Lib.GameUtils.GetShareBonusKey(Lib.GameUtils.SNSType.FACEBOOK), true));
            SetActive(m_twitterGemIcon, GamePrefs.GetBool(Lib.GameUtils.GetShareBonusKey(Lib.GameUtils.SNSType.TWITTER), true));
            SetActive(m_lineGemIcon, GamePrefs.GetBool(Lib.GameUtils.GetShareBonusKey(Lib.GameUtils.SNSType.LINE), true));
            SetActive(m_movieGemIcon, GamePrefs.GetBool(Lib.GameUtils.GetShareBonusKey(Lib.GameUtils.SNSType.EVERY_PLAY), true));
        }

        protected override void FinishedOpenAnimation()
        {
            // Without a window animation, the method returns before dispatching, so neither phase
            // continues from here.
            if(m_windowAnimation == null)
            {
                return;
            }            
            
            m_windowAnimation.Stop();
            m_windowAnimation.enabled = false;

            //オープンアニメーションの終わりを呼ばれたらアニメーションは止める
            //止めないとアニメーションが繰り返してしまう

            if (m_sequence == ResultSequence.SCORE_RESULT)
            {
                FinishedPopAnimation();
            }
            else
            {
                FinishedSlideAnimation();
            }
        }

        void FinishedPopAnimation()
        {
            // Each counter counts up to its record value over 1.0 second.
            SetCountUp(m_scoreText, m_record.GetResultScore());
            SetCountUp(m_coinText, m_record.GetProfit());
            SetCountUp(m_coinScoreText, m_record.GetCoinBonus());
            SetCountUp(m_comboText, m_record.GetMaxCombo());
            SetCountUp(m_comboScoreText, m_record.GetComboBonus());
            SetCountUp(m_perfectText, m_record.GetPerfectCount());
            SetCountUp(m_perfectScoreText, m_record.GetPerfectBonus());

            ResultStar resultStar = m_record.IsCollabo() ? m_collaboResultStar : m_resultStar;

            // Failed records skip the star animation and go straight to FinishResultStar, so the
            // share buttons and the close tap still unlock.
            if (m_record.IsClear())
            {
                resultStar.StartAnimation();
            }
            else
            {
                FinishResultStar();
            }
        }

        void FinishResultStar()
        {
            SetActive(m_shareButtons, true);
            m_finishedStarEffect = true;
            Call(FINISH_STAR_EFFECT_HANDLE);
        }

        void SetCountUp(Common.CountUp countUp, int num)
        {
            if (countUp == null)
            {
                return;
            }

            int count = num;
            countUp.SetNum(count);
            countUp.SetAnimationTime(1.0f);
            countUp.StartCountUp();
        }

        void StartSlideAnimation()
        {
            //オープンアニメーションを止めていたのでもう一度開始
            m_windowAnimation.enabled = true;

            m_sequence = ResultSequence.EXP_RESULT;
            // Both effect flags use the same test, so both are true whenever the user's level went
            // up during this play.
            m_isRankupEffect = (m_record.GetPreUserLevel() < m_user.GetLevel());
            m_isGetNewStageEffect = (m_record.GetPreUserLevel() < m_user.GetLevel());

            RankupMasterVO preRankupMaster = m_record.GetPreRankupMaster();

            // 初期化アサート
            if (preRankupMaster == null)
            {
                // Without the previous rank master the gauge is left unset and the phase has no
                // values to show.
                DebugAssert("preRankupMaster == null");
                return;
            }

            // Same level as before the play: the gauge runs from the old experience to the current
            // one. A next-experience value of -1 shows a zeroed gauge and 0 as the next value.
            if (preRankupMaster.GetRank() == m_user.GetLevel()) {
                m_expGauge.SetStartValue((int)m_record.GetPreExp());
                m_expGauge.SetEndValue((int)m_user.GetExp());

                if (m_user.GetNextExp() == -1) {
                    m_expGauge.SetStartValue(0);
                    m_expGauge.SetMaxValue(0);
                    SetText(m_nextRankExp, 0);
                }
                else {
                    m_expGauge.SetMaxValue((int)m_user.GetNextExp());
                    SetText(m_nextRankExp, (int)m_user.GetNextExp());
                }

                SetText(m_playerRank, m_record.GetPreUserLevel());
            }
            else {
                // The level went up: the gauge fills from the old experience to the old level's
                // threshold, with the end equal to the max. Example: old exp 80 and threshold 100
                // give a gauge from 80 to 100 out of 100.
                m_expGauge.SetStartValue((int)m_record.GetPreExp());
                m_expGauge.SetEndValue((int)preRankupMaster.GetNextExp());
                m_expGauge.SetMaxValue((int)preRankupMaster.GetNextExp());
                SetText(m_nextRankExp, (int)preRankupMaster.GetNextExp());
                SetText(m_playerRank, m_record.GetPreUserLevel());
            }

            m_expGauge.SetOnOverMaxValue(ExpGaugeOverMaxValue);
            m_expGauge.UpdateUI();
        }

        void FinishedSlideAnimation()
        {
            m_expGauge.StartAnimation();
        }

        void ExpGaugeOverMaxValue() 
        {
            // Reached through the gauge's over-max callback registered in StartSlideAnimation.
            Call(USER_RANK_UP_HANDLE);
        }

        /// <summary>
        /// Called by outside code when the rank-up effect ends. It asks for the new-stage effect if
        /// that is still pending, and otherwise redraws the gauge for the new level.
        /// </summary>
        public void FinishedUserRankupEffect()
        {
            m_isRankupEffect = false;

            if (m_isGetNewStageEffect)
            {
                Call(GET_NEW_STAGE_HANDLE);
            }
            else
            {
                ResetExpParams();
            }
        }

        public void FinishedGetNewStageEffect()
        {
            m_isGetNewStageEffect = false;
            ResetExpParams();
        }

        /// <summary>
        /// Shows the current level and draws the gauge from 0 to the current experience out of the
        /// next threshold, with -1 treated as 0. Example: level 5, exp 30 and next 200 show 5 and
        /// 200, with the gauge from 0 to 30 out of 200.
        /// </summary>
        void ResetExpParams()
        {
            int startExp = 0;
            int nextExp = (int)m_user.GetNextExp();
            int nowEx = (int)m_user.GetExp();

            SetText(m_playerRank, m_user.GetLevel());

            if (nextExp == -1)
            {
                nextExp = 0;
            }

            SetText(m_nextRankExp, nextExp);

            m_expGauge.SetStartValue(startExp);
            m_expGauge.SetEndValue(nowEx);
            m_expGauge.SetMaxValue(nextExp);
            m_expGauge.StartAnimation();
        }

        public void OnClickCloseButton()
        {
            // In the score phase, taps are ignored until the star effect has finished. The first
            // accepted tap hides the share buttons and starts the experience phase instead of
            // closing.
            if (m_sequence == ResultSequence.SCORE_RESULT)
            {
                if (m_finishedStarEffect == false)
                {
                    return;
                }

                SetActive(m_shareButtons, false);
                StartSlideAnimation();
                PlaySe(Core.SoundManager.Se.Tap);

                return;
            }

            // In the experience phase, taps are ignored while a rank-up or new-stage effect is
            // pending.
            if (m_isRankupEffect || m_isGetNewStageEffect)
            {
                return;
            }

            PlaySe(Core.SoundManager.Se.Tap);
            m_expGauge.StopAnimation();

            // Without a window animation the popup closes at once. Otherwise closing waits for
            // FinishedCloseAnimation after the animation is re-enabled.
            if (m_windowAnimation == null)
            {
                OnClose();
                return;
            }

            m_windowAnimation.enabled = true;
        }

        protected override void FinishedCloseAnimation()
        {
            OnClose();
        }

        void OnClose()
        {
            Close(GetListener(OK_HANDLE), true, true);
        }

        void OnShareFacebook()
        {
            OnShare(FACEBOOK_HANDLE);
        }

        void OnShareTwitter()
        {
            OnShare(TWITTER_HANDLE);
        }

        void OnShareLine()
        {
            OnShare(LINE_HANDLE);
        }

        void OnShare(string handle)
        {
            PlaySe(Core.SoundManager.Se.Tap);

            // Captures a screenshot to the shared path and passes the listener registered under
            // this SNS handle.
            CaptureScreenshot(Lib.GameUtils.GetScreenShotPath(), GetListener(handle));
        }

        void OnShareMovie()
        {
            PlaySe(Core.SoundManager.Se.Tap);

            // Movie sharing calls its handle directly, without taking a screenshot.
            Call(MOVIE_HANDLE);
        }
    }
}
