/*
 * Runs a bingo popup in stages: a food roulette, its result, then a preview of the bingo seats
 * with the chosen food. Owners talk to it by calling named handles. The owner calls SetUser and
 * SetBingo, then Open, which builds one image object per food code and either starts the roulette
 * (first play) or goes straight to the preview. m_state moves from WAIT through ROULETTE, STOPPING
 * and RESULT to PREVIEW, and the button handlers check it so that taps in the wrong stage do
 * nothing. Animation events from m_animationEventHandler drive the result, the seat-effect chain
 * and the end of the preview. During the bingo effect the chain waits in m_callback until the
 * owner calls PopupedBingoBonusWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Game.Lib;
using Game.VO;

namespace Game.View.BingoParts
{
    /// <summary>
    /// ビンゴウィンドウ.
    /// </summary>
    public class BingoWindow : Game.Common.BasePopup
    {
        #region ハンドル
        /// <summary>閉じるハンドル.</summary>
        public static readonly string CLOSE_HANDLE = "CLOSE_HANDLE";
        /// <summary>やり直しハンドル.</summary>
        public static readonly string RETRY_HANDLE = "RETRY_HANDLE";
        /// <summary>ビンゴボーナスハンドル.</summary>
        public static readonly string BINGO_BONUS_HANDLE = "BINGO_BONUS_HANDLE";
        /// <summary>選ばれた食べ物URLハンドル.</summary>
        public static readonly string FOOD_URL_HANDLE = "FOOD_URL_HANDLE";
        /// <summary>大当たりハンドル.</summary>
        public static readonly string BIG_HIT_HANDLE = "BIG_HIT_HANDLE";
        /// <summary>バナーハンドル.</summary>
        public static readonly string BANNER_HANDLE = "BANNER_HANDLE";
        /// <summary>Facebookハンドル.</summary>
        public static readonly string FACEBOOK_HANDLE = "FACEBOOK_HANDLE";
        /// <summary>Twitterハンドル.</summary>
        public static readonly string TWITTER_HANDLE = "TWITTER_HANDLE";
        /// <summary>LINEハンドル.</summary>
        public static readonly string LINE_HANDLE = "LINE_HANDLE";
        /// <summary>ルーレット開始.</summary>
        public static readonly string START_ROULETTE_HANDLE = "START_ROULETTE_HANDLE";
        /// <summary>結果かけハンドル.</summary>
        public static readonly string RESULTED_HANDLE = "RESULTED_HANDLE";
        /// <summary>プレビューかけハンドル.</summary>
        public static readonly string PREVIEWED_HANDLE = "PREVIEWED_HANDLE";
        /// <summary>オープンアニメーション終了ハンドル.</summary>
        public static readonly string FINISHED_OPEN_ANIMATION = "FINISHED_OPEN_ANIMATION";
        /// <summary>クローズアニメーション開始ハンドル.</summary>
        public static readonly string START_CLOSE_ANIMATION = "START_CLOSE_ANIMATION";
        #endregion ハンドル

        #region プロパティ
        /// <summary>ユーザー.</summary>
        [SerializeField] LocalizeText m_userNameText = null;
        /// <summary>イベント.</summary>
        [SerializeField] Game.View.Common.AnimationEventHandler m_animationEventHandler = null;
        /// <summary>フードボタン.</summary>
        [SerializeField] Button m_foodButton = null;
        /// <summary>ルーレット開始ボタン.</summary>
        [SerializeField] Button m_startRouletteButton = null;
        /// <summary>ルーレット停止ボタン.</summary>
        [SerializeField] Button m_stopRouletteButton = null;
        /// <summary>結果ボタン.</summary>
        [SerializeField] Button m_resultButton = null;
        /// <summary>プレビューボタン.</summary>
        [SerializeField] Button m_previewButton = null;
        /// <summary>閉じるボタン.</summary>
        [SerializeField] Button m_closeButton = null;
        /// <summary>リトライボタン.</summary>
        [SerializeField] Button m_retryButton = null;
        /// <summary>切り替えボタン.</summary>
        [SerializeField] Button m_switchButton = null;
        /// <summary>ルーレット</summary>
        [SerializeField] Roulette m_roulette = null;
        /// <summary>ビンゴシート親.</summary>
        [SerializeField] List<GameObject> m_bingoSeatParents = null;
        /// <summary>国アイコン.</summary>
        [SerializeField] GameObject m_countryIcon = null;
        /// <summary>星座アイコン.</summary>
        [SerializeField] GameObject m_constellationIcon = null;
        /// <summary>好きな動物アイコン.</summary>
        [SerializeField] GameObject m_favoriteAnimalIcon = null;
        /// <summary>好きな食べ物アイコン.</summary>
        [SerializeField] GameObject m_favoriteFoodIcon = null;
        /// <summary>バナーイメージ.</summary>
        [SerializeField] WWWImage m_bannerImage = null;
        /// <summary>バナーボタン.</summary>
        [SerializeField] Button m_bannerButton = null;
        /// <summary>Facebookボタン.</summary>
        [SerializeField] Button m_facebookButton = null;
        /// <summary>Twitterボタン.</summary>
        [SerializeField] Button m_twitterButton = null;
        /// <summary>LINEボタン.</summary>
        [SerializeField] Button m_lineButton = null;
        /// <summary>Facebookジェムアイコン.</summary>
        [SerializeField] GameObject m_facebookGemIcon = null;
        /// <summary>Twitterジェムアイコン.</summary>
        [SerializeField] GameObject m_twitterGemIcon = null;
        /// <summary>LINEジェムアイコン.</summary>
        [SerializeField] GameObject m_lineGemIcon = null;
        /// <summary>エフェクト親.</summary>
        [SerializeField] GameObject m_effectParent = null;
        /// <summary>ストップナビゲーター.</summary>
        [SerializeField] GameObject m_stopNavigator = null;
        /// <summary>フードイメージ親.</summary>
        [SerializeField] GameObject m_foodImageSpace = null;
        /// <summary>フード.</summary>
        [SerializeField] BingoFood m_food = null;
        /// <summary>新しいシートアニメーション.</summary>
        [SerializeField] Animator m_newSeatAnimation = null;

        /// <summary>ビンゴシート.</summary>
        List<BingoSeat> m_bingoSeats = new List<BingoSeat>();
        /// <summary>現在の席.</summary>
        int m_currentSeat = 1;
        /// <summary>ユーザー.</summary>
        Game.VO.UserVO m_user;
        /// <summary>ビンゴ.</summary>
        Game.VO.BingoVO m_bingo;

        /// <summary>ルーレットフード</summary>
        List<GameObject> m_rouletteItems = new List<GameObject>();
        /// <summary>フード画像.</summary>
        Dictionary<int, GameObject> m_foodImages = new Dictionary<int, GameObject>();

        /// <summary>コールバック.</summary>
        Game.Common.MyMonoBehaviour.Callback m_callback = null;

        #region ステート
        /// <summary>ステートタイプ.</summary>
        enum State : int
        {
            /// <summary>待機中.</summary>
            WAIT = 0,
            /// <summary>ルーレット中.</summary>
            ROULETTE,
            /// <summary>止めた.</summary>
            STOPPING,
            /// <summary>結果.</summary>
            RESULT,
            /// <summary>プレビュー.</summary>
            PREVIEW,
        }
        /// <summary>ステート.</summary>
        State m_state = default(State);
        #endregion ステート
        #endregion プロパティ

        /// <summary>
        /// 構築
        /// </summary>
        /// <returns>構築したGameObject</returns>
        public static GameObject Build ()
        {
            // Creates the window as a non-modal popup. SetBingo must be called before Open,
            // because CreateImages reads m_bingo without checking it.
            return Game.Common.BasePopup.BuildNonModal("Prefab/Bingo/BingoWindow", false, false);
        }

        /// <summary>
        /// ボタン生成.
        /// </summary>
        protected override void OnSetListeners()
        {
            // Each button is wired to one handler. The start, stop and back paths check m_state,
            // so repeated taps are ignored.
            SetButtonListener(m_closeButton, OnClose);
            SetButtonListener(m_startRouletteButton, OnStartRoulette);
            SetButtonListener(m_stopRouletteButton, OnStopRoulette);
            SetButtonListener(m_resultButton, OnResult);
            SetButtonListener(m_previewButton, OnPreview);
            SetButtonListener(m_retryButton, OnRetry);
            SetButtonListener(m_switchButton, OnSwitchSeat);
            SetButtonListener(m_foodButton, OnFoodUrl);
            SetButtonListener(m_bannerButton, OnBanner);
            SetButtonListener(m_facebookButton, OnShareFacebook);
            SetButtonListener(m_twitterButton, OnShareTwitter);
            SetButtonListener(m_lineButton, OnShareLine);
        }

        /// <summary>
        /// ユーザー設定.
        /// </summary>
        /// <param name="value">ユーザー.</param>
        public void SetUser(Game.VO.UserVO value)
        {
            m_user = value;
        }

        /// <summary>
        /// ビンゴ.
        /// </summary>
        /// <param name="value">ビンゴ.</param>
        public void SetBingo(Game.VO.BingoVO value)
        {
            m_bingo = value;
        }

        /// <summary>
        /// オープンエフェクト終了.
        /// </summary>
        public void Open()
        {
            // Images have to exist before UpdateUI, because the roulette setup and SetSelectFood
            // both look up food objects by code in m_foodImages.
            CreateImages();
            UpdateUI();
            m_roulette.SetOnStoppedRoulette(OnStoppedRoulette);

            // アニメーションイベント設定
            if (m_animationEventHandler == null) { return; }
            // Maps animation event names to handlers. SEAT_EFFECT_HANDLE starts the seat-effect
            // chain, and FINISH_HANDLE marks the preview animation as finished.
            m_animationEventHandler.SetListeners(new Dictionary<string, Game.Common.MyMonoBehaviour.Callback>
		        {
		            { "APPEAR_HANDLE", OnAppearResult }
		            ,{ "APPEARED_HANDLE", OnAppearedResult }
                    ,{ "SEAT_EFFECT_HANDLE", OnSeatEffect }
                    ,{ "FINISH_HANDLE", OnPreviewed }
		        }
            );
        }

        /// <summary>
        /// フードイメージ生成.
        /// </summary>
        void CreateImages()
        {
            if (m_foodImages == null) { m_foodImages = new Dictionary<int, GameObject>(); }
            // A single prefab is used for every food. Each instance loads its picture from the
            // food's image URL.
            var prefab = GetPrefab("Prefab/Bingo/RouletteItemFood");
            var foods = m_bingo.GetFoodMasters();
            foreach (var food in foods)
            {
                var item = UnityEngine.Object.Instantiate(prefab);
                var image = MyMonoBehaviour.GetComponent<WWWImage>(item);
                image.SetImageUrl(food.GetImageUrl());
                SetParent(item, m_foodImageSpace);
                // Dictionary.Add throws on a duplicate key, so food codes must be unique and
                // CreateImages must not run twice on the same dictionary. Retry does not call it
                // again.
                m_foodImages.Add(food.GetCode(), item);
            }
        }

        /// <summary>
        /// フードイメージ取得.
        /// </summary>
        /// <returns>フードイメージ.</returns>
        Image GetFoodImage(int foodCode)
        {
            // Returns the Image component of the same object that the roulette and the seats are
            // given. Nothing is copied.
            return MyMonoBehaviour.GetComponent<Image>(GetFoodObject(foodCode));
        }
        GameObject GetFoodObject(int foodCode)
        {
            if (m_foodImages == null) { return null; }
            GameObject obj = null;
            // TryGetValue leaves obj null when the code has no image, so an unknown code returns
            // null instead of throwing.
            m_foodImages.TryGetValue(foodCode, out obj);
            return obj;
        }

        /// <summary>
        /// UI更新.
        /// </summary>
        void UpdateUI()
        {
            // With no bingo data set, nothing on the window is updated.
            if (m_bingo == null) { return; }
            UpdateSnsGemIcon();
            // Runs as a coroutine so that the profile icons load across several frames.
            StartCoroutine(SetProfile());
            // The preview food is selected first, so the food panel is filled before the roulette
            // or the preview appears.
            SetSelectFood(m_bingo.GetPreviewFood());

            //最初ならルーレットスタート
            if (m_bingo.IsFirst())
            {
                // ルーレット開始
                SetupRoulette();
                // On a first play the window goes straight from setup into spinning. The WAIT
                // stage and the start button are passed over.
                StartRoulette();
            }
            else
            {
                // プレビュー開始
                ShowPreview(true);
            }
        }

        /// <summary>ジェムアイコンを更新する</summary>
        public void UpdateSnsGemIcon()
        {
            // The default is true, so each gem icon shows until its share-bonus key has been
            // stored as false.
            var isFaceBook = GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.FACEBOOK), true);
            var isTwitter = GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.TWITTER), true);
            var isLine = GamePrefs.GetBool(GameUtils.GetShareBonusKey(GameUtils.SNSType.LINE), true);
            this.SetActive(m_facebookGemIcon, isFaceBook);
            this.SetActive(m_twitterGemIcon, isTwitter);
            this.SetActive(m_lineGemIcon, isLine);
        }

        /// <summary>
        /// ルーレットセットアップ.
        /// </summary>
        void SetupRoulette()
        {
            // WAIT is the only state in which OnStartRoulette will act.
            m_state = State.WAIT;
            // ボタンセットアップ
            if (m_animationEventHandler == null) { return; }
            // The animation is reset before the roulette controls are shown. ShowResult does the
            // same before it replays the result animation from the start.
            m_animationEventHandler.SeekSet();
            SetActive(m_roulette, true);
            SetActive(m_startRouletteButton, true);
            SetActive(m_stopRouletteButton, false);
            SetActive(m_resultButton, false);
            SetActive(m_previewButton, false);
            SetEnable(m_foodButton, false);

            if (m_roulette == null) { return; }

            // ルーレット情報取得
            List<int> numbers = new List<int>();
            // Cleared first so that a repeated setup after Retry does not add to the previous
            // items.
            m_rouletteItems.Clear();
            // Each roulette code adds its food object and its number at the same position, which
            // keeps the two lists aligned. A code with no image adds a null item.
            foreach (var rouletteCode in m_bingo.GetRouletteCodes())
            {
                var obj = GetFoodObject(rouletteCode);
                m_rouletteItems.Add(obj);
                numbers.Add(m_bingo.GetNumber(rouletteCode));
            }
            // ルーレットセットアップ
            m_roulette.SetNumbers(numbers);
            m_roulette.SetItems(m_rouletteItems);
            m_roulette.SetupRoulette();
        }

        /// <summary>
        /// ルーレット開始（public）.
        /// </summary>
        public void StartRoulette()
        {
            // The state is set before the null check, so the stop button and the back button still
            // act if m_roulette is missing.
            m_state = State.ROULETTE;
            SetActive(m_roulette, true);
            SetActive(m_startRouletteButton, false);
            SetActive(m_stopRouletteButton, true);
            SetActive(m_resultButton, false);
            SetActive(m_stopNavigator, true);
            // While spinning, the back button stops the roulette.
            SetBackButton(OnStopRoulette);

            if (m_roulette == null) { return; }
            m_roulette.StartRoulette();
            Call(START_ROULETTE_HANDLE);
        }

        /// <summary>
        /// ルーレットを止める.
        /// </summary>
        public void StopRoulette()
        {
            // OnStoppedRoulette acts only in STOPPING, so this state lets the roulette's stop
            // callback move the window on to the result.
            m_state = State.STOPPING;
            SetActive(m_stopNavigator, false);
            SetActive(m_startRouletteButton, false);
            SetActive(m_stopRouletteButton, false);
            SetActive(m_resultButton, true);
            SetActive(m_previewButton, false);
            // While the roulette slows down, back does the same as the result button.
            SetBackButton(OnResult);

            if (m_roulette == null) { return; }
            // The bingo data chooses the index the roulette lands on.
            m_roulette.StopRoulette(m_bingo.GetStopRouletteIndex());
        }

        /// <summary>
        /// 結果表示.
        /// </summary>
        void ShowResult(bool isAnimationFinish)
        {
            // The state is set to RESULT before branching. A second OnResult call therefore passes
            // true and skips to the end of the result animation.
            m_state = State.RESULT;
            // In the result stage, back moves on to the preview.
            SetBackButton(OnPreview);

            if (m_animationEventHandler == null) { return; }
            // The first call, from OnStoppedRoulette, passes false and plays the result animation
            // from the start. A result tap made while already in RESULT passes true and seeks to
            // APPEARED_HANDLE.
            if (isAnimationFinish)
            {
                SetActive(m_roulette, false);
                SetActive(m_resultButton, false);
                SetActive(m_previewButton, true);
                m_animationEventHandler.Seek("APPEARED_HANDLE");
            }
            else
            {
                m_animationEventHandler.SeekSet();
                m_animationEventHandler.Play();
            }
        }

        /// <summary>
        /// プレビュー開始.
        /// </summary>
        public void ShowPreview(bool isAnimationFinish = true)
        {
            m_state = State.PREVIEW;
            // Back does nothing while the preview animation plays. It is changed to OnClose below
            // or in OnPreviewed once the animation ends.
            SetBackButton(() =>{});

            // プレビュー
            if (isAnimationFinish)
            {
                if (m_animationEventHandler == null) { return; }
                // Skips straight to the end of the animation. The food link is enabled at once
                // because no FINISH_HANDLE event will follow.
                m_animationEventHandler.SeekEnd();
                SetEnable(m_foodButton, true);
                SetBackButton(OnClose);
            }
            else
            {
                if (m_animationEventHandler == null) { return; }
                // Plays on from the APPEARED_HANDLE point. The food button stays disabled until
                // FINISH_HANDLE calls OnPreviewed.
                m_animationEventHandler.Seek("APPEARED_HANDLE");
                m_animationEventHandler.Play();
                SetEnable(m_foodButton, false);
            }
            SetActive(m_roulette, false);
            SetActive(m_startRouletteButton, false);
            SetActive(m_stopRouletteButton, false);
            SetActive(m_resultButton, false);
            SetActive(m_previewButton, false);
            // The switch button is shown only when seat 1 is complete. Only then is a second seat
            // created to switch to.
            SetActive(m_switchButton, m_bingo.GetBingoSeat(1).IsComplete());
            // Retry is offered only while the bingo as a whole is still incomplete.
            SetActive(m_retryButton, !m_bingo.IsComplete());

            // Seats are built or refreshed before the selected food and the banner are set.
            CreateBingoSeat();
            SetSelectFood(m_bingo.GetPreviewFood());
            m_bannerImage.SetImageUrl(m_bingo.GetBannerImageUrl());

            SetActive(m_bannerButton, m_bingo.ExistBanner());
        }

        /// <summary>
        /// ビンゴシート生成.
        /// </summary>
        void CreateBingoSeat()
        {
            foreach (var seat in m_bingo.GetBingoSeats())
            {
                // Seat indexes start at 1 and parent slots start at 0. A seat with no matching
                // parent slot is skipped.
                var index = seat.GetIndex() -1;
                if (index >= m_bingoSeatParents.Count) { continue; }

                // 前回のビンゴシートが達成していない場合は次のビンゴシートは作らない.
                var prevSeatVo = m_bingo.GetBingoSeat(seat.GetIndex() - 1);
                if (prevSeatVo != null && !prevSeatVo.IsComplete()) { continue; }

                // Existing seat components are matched by seat code, so calling ShowPreview again
                // updates them instead of duplicating them.
                var exsitsSeat = m_bingoSeats.Find(a => a.GetBingoSeatCode() == seat.GetCode());
                if (exsitsSeat == null)
                {
                    var obj = SetPrefab("Prefab/Bingo/BingoSeat", m_bingoSeatParents[index]);
                    exsitsSeat = MyMonoBehaviour.GetComponent<BingoSeat>(obj);
                    m_bingoSeats.Add(exsitsSeat);
                }

                // These are set on every call, so reused seats pick up new bingo data after Retry.
                exsitsSeat.SetFoodImages(m_foodImages);
                exsitsSeat.SetBingo(m_bingo);
                exsitsSeat.SetBingoSeat(seat);
                exsitsSeat.SetOnSelect(OnSelect);
            }
            // Shows the seat that the bingo data marks as current.
            SwitchSeat(m_bingo.GetBingoSeatIndex());
        }

        /// <summary>
        /// シート切り替え.
        /// </summary>
        void SwitchSeat(int value)
        {
            foreach (var seat in m_bingoSeats)
            {
                // Only the seat whose index matches is active. A value that matches no seat hides
                // all of them.
                SetActive(seat, seat.GetSeatIndex() == value);
            }
            // m_currentSeat is the starting point for the next OnSwitchSeat step.
            m_currentSeat = value;
        }

        /// <summary>
        /// ルーレットフード終了時イベント.
        /// </summary>
        void OnFinishRouletteItemAnimation(Game.View.Common.AnimationEventHandler handler)
        {
            if (handler == null) { return; }
            handler.SeekSet();
            handler.Play();
        }

        /// <summary>
        /// ルーレット開始.
        /// </summary>
        void OnStartRoulette()
        {
            // Ignores taps unless the roulette is waiting to start.
            if (m_state != State.WAIT) { return; }
            StartRoulette();
        }

        /// <summary>
        /// ルーレット停止.
        /// </summary>
        void OnStopRoulette()
        {
            // Reached from the stop button and from the back button. Either way it acts only while
            // spinning.
            if (m_state != State.ROULETTE) { return; }
            StopRoulette();
        }

        /// <summary>結果.</summary>
        void OnResult()
        {
            // Passes true only if the result stage has already begun, which turns a second tap
            // into a skip.
            ShowResult(m_state == State.RESULT);
        }

        /// <summary>
        /// ルーレットが止まった時.
        /// </summary>
        void OnStoppedRoulette()
        {
            // Ignores stop notifications outside the STOPPING stage.
            if (m_state != State.STOPPING) { return; }

            // The result sound plays just before the result animation starts.
            PlaySe(Core.SoundManager.Se.Result_se_002);

            ShowResult(false);
        }

        /// <summary>
        /// 結果表示（アニメーションイベント）.
        /// </summary>
        void OnAppearResult()
        {
            SetActive(m_roulette, false);
        }
        void OnAppearedResult()
        {
            // Acts only in RESULT, so this event changes nothing in other states.
            if (m_state != State.RESULT) { return; }
            if (m_animationEventHandler == null) { return; }
            // The animation stays paused here. ShowPreview(false) later seeks past this point and
            // plays it again.
            m_animationEventHandler.Pause();
            SetActive(m_resultButton, false);

            // 大当たり時、大当たりのエフェクトを出してから、
            // 結果かけハンドルを呼ぶ
            if (m_bingo.IsHit())
            {
                // On a big hit the owner gets BIG_HIT_HANDLE and must call FinishBigHitEffect.
                // Only then are the preview button and RESULTED_HANDLE sent.
                OnBigHit();
                return;
            }

            OnFinishApperedResultEffect();
        }

        /// <summary>
        /// 大当たりエフェクト終了時処理.
        /// </summary>
        public void FinishBigHitEffect()
        {
            // Public hook that continues the normal result path after the big-hit effect.
            OnFinishApperedResultEffect();
        }

        void OnFinishApperedResultEffect()
        {
            SetActive(m_previewButton, true);
            // The preview button is shown before RESULTED_HANDLE is reported.
            Call(RESULTED_HANDLE);
        }

        /// <summary>
        /// 閉じる（ボタンのみ）.
        /// </summary>
        public void OnClose()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            // The CLOSE_HANDLE is sent later, in FinishedCloseAnimation, once the close animation
            // ends.
            StartCloseAnimation();
            Call(START_CLOSE_ANIMATION);
        }

        /// <summary>
        /// オープンアニメーション終了.
        /// </summary>
        protected override void FinishedOpenAnimation()
        {
            // The owner is notified before the base class finishes its open handling.
            Call(FINISHED_OPEN_ANIMATION);
            base.FinishedOpenAnimation();
        }

        /// <summary>
        /// クローズアニメーション終了.
        /// </summary>
        protected override void FinishedCloseAnimation()
        {
            // Closes the popup with CLOSE_HANDLE only after the close animation has run.
            Close(CLOSE_HANDLE);
        }

        /// <summary>
        /// リトライ.
        /// </summary>
        void OnRetry()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            // The window itself does nothing further here. Retry(BingoVO) is the public entry that
            // takes new data and rebuilds the display.
            Call(RETRY_HANDLE);
        }

        /// <summary>
        /// ビンゴシート切り替え（次へ）.
        /// </summary>
        void OnSwitchSeat()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            // Steps to the next seat and wraps around. With 2 seats and seat 2 shown, 3 is greater
            // than 2, so it goes back to seat 1.
            var nextSeat = m_currentSeat + 1;
            if (nextSeat > m_bingo.GetBingoSeatCount()) { nextSeat = 1; }
            SwitchSeat(nextSeat);
        }

        /// <summary>
        /// ビンゴリトライ（コールバック）.
        /// </summary>
        /// <param name="value">Value.</param>
        public void Retry(Game.VO.BingoVO value)
        {
            // Only UpdateUI is run again. Food images are not rebuilt, so lookups keep using the
            // dictionary made at Open.
            m_bingo = value;
            UpdateUI();
        }

        /// <summary>
        /// プレビュー.
        /// </summary>
        void OnPreview()
        {
            // In RESULT this plays the preview animation. In PREVIEW it skips to the end.
            ShowPreview(m_state == State.PREVIEW);
        }

        /// <summary>
        /// プレビューした.
        /// </summary>
        void OnPreviewed()
        {
            // Called by the FINISH_HANDLE event once the preview animation ends. It enables the
            // food link and makes back close the window.
            SetEnable(m_foodButton, true);
            Call(PREVIEWED_HANDLE);
            SetBackButton(OnClose);
        }

        /// <summary>
        /// フード選択時.
        /// </summary>
        void OnSelect(Game.VO.FoodMasterVO value)
        {
            PlaySe(Core.SoundManager.Se.Tap);
            // Replaces the shown food with the one tapped on a seat.
            SetSelectFood(value);
        }

        /// <summary>
        /// 選ばれたフード.
        /// </summary>
        /// <param name="value">選ばれたフード.</param>
        void SetSelectFood(Game.VO.FoodMasterVO value)
        {
            // A null food or a missing food panel raises a debug assert and leaves the panel
            // unchanged.
            if (value == null)
            {
                DebugAssert("SetSelectFood value is null.");
                return;
            }
            if (m_food == null)
            {
                DebugAssert("food is null.");
                return;
            }
            m_food.SetFoodMaster(value);
            // The number and the image are both looked up by the food's code in the current bingo
            // data.
            m_food.SetNumber(m_bingo.GetNumber(value.GetCode()));
            m_food.SetFoodImage(GetFoodImage(value.GetCode()));
        }

        /// <summary>
        /// キャラクターをロード.
        /// </summary>
        IEnumerator SetProfile()
        {
            // With no user set, the name and the icons are left unchanged.
            if (m_user == null)
            {
                yield break;
            }
            SetText(m_userNameText, m_user.GetName());

            // Each yield waits one frame, so the four icon prefabs load on separate frames.
            yield return null;
            LoadPrefab(m_user.GetCountryFlagPrefabName(false), m_user.GetCountryFlagAssetBundleName(false), this.m_countryIcon, false, true);

            yield return null;
            LoadPrefab(m_user.GetConstellationPrefabPath(false), m_user.GetConstellationAssetBundleName(false), this.m_constellationIcon, false, true);

            yield return null;
            LoadPrefab(m_user.GetFavoriteAnimalPrefabPath(false), m_user.GetFavoriteAnimalAssetBundleName(false), this.m_favoriteAnimalIcon, false, true);

            yield return null;
            LoadPrefab(m_user.GetFavoriteFoodPrefabPath(false), m_user.GetFavoriteFoodAssetBundleName(false), this.m_favoriteFoodIcon, false, true);

            yield return null;
        }

        /// <summary>
        /// ビンゴエフェクト.
        /// </summary>
        void OnSeatEffect()
        {
            // Find returns null when no seat is in use. Each effect step then calls its callback
            // straight away.
            var seat = m_bingoSeats.Find(a => a.IsUsing());
            // エフェクトが流れている間は一時停止する
            m_animationEventHandler.Pause();
            // Runs in order: bingo, then chance, then complete, then new seat, and finally
            // OnFinishSeatEffect, which resumes the paused animation. A step that does not apply
            // passes on to the next at once.
            ShowBingoEffect(seat, delegate
            {
                ShowChanceEffect(seat, delegate
                {
                    ShowCompleteEffect(delegate
                    {
                        ShowNewSeat(OnFinishSeatEffect);
                    });
                });
            });
        }

        /// <summary>
        /// チャンスエフェクト.
        /// </summary>
        void ShowChanceEffect(BingoSeat seat, Game.Common.MyMonoBehaviour.Callback callback)
        {
            // With no seat, or no chance on the seat, the chain continues without an effect.
            if (seat == null || !seat.IsChance())
            {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            seat.ShowChanceEffect(callback);
        }

        /// <summary>
        /// ビンゴエフェクト.
        /// </summary>
        void ShowBingoEffect(BingoSeat seat, Game.Common.MyMonoBehaviour.Callback callback)
        {
            if (seat == null || !seat.IsBingo())
            {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }

            // The continuation is kept until the owner reports the bonus window as opened. The
            // seat calls OnPopupBingoBonusWindow, which sends BINGO_BONUS_HANDLE.
            m_callback = callback;
            seat.ShowBingoEffect(OnPopupBingoBonusWindow, m_effectParent);
        }

        /// <summary>
        /// コンプリートエフェクト.
        /// </summary>
        void ShowCompleteEffect(Game.Common.MyMonoBehaviour.Callback callback)
        {
            // The complete effect plays only when a seat is in use, complete and open. Otherwise
            // the chain continues straight away.
            var source = m_bingoSeats.Find(a => a.IsUsing());
            if (source == null)
            {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            if (!source.IsComplete())
            {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }

            if (!source.IsOpen())
            {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }
            source.ShowCompleteEffect(callback);
        }

        /// <summary>
        /// 新しいシートを表示.
        /// </summary>
        void ShowNewSeat(Game.Common.MyMonoBehaviour.Callback callback)
        {
            var current = m_bingo.GetBingoSeat(1);
            // A new seat is shown only after seat 1 is complete.
            if (!current.IsComplete())
            {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }

            var next = m_bingo.GetBingoSeat(2);
            // A second seat that already has marks has been shown before, so the animation is
            // skipped.
            if (next.ExistMarkedIndex())
            {
                MyMonoBehaviour.SafePerform(callback);
                return;
            }

            // Index 1 is the second seat component created in CreateBingoSeat. It is made visible
            // before the animator runs.
            SetActive(m_bingoSeats[1], true);
            SetEnable(m_newSeatAnimation, true);
            // The switch to seat 2 and the rest of the chain wait until the new-seat animator has
            // finished.
            WaitForFinishAnimator(m_newSeatAnimation, () =>
            {
                SwitchSeat(2);
                MyMonoBehaviour.SafePerform(callback);
            });
        }

        /// <summary>
        /// シートエフェクト終了（アニメーションイベント）.
        /// </summary>
        void OnFinishSeatEffect()
        {
            if (m_animationEventHandler == null) { return; }
            // Resumes the animation that OnSeatEffect paused, so it can go on to FINISH_HANDLE.
            m_animationEventHandler.Play();
        }

        /// <summary>
        /// ビンゴボーナス.
        /// </summary>
        void OnPopupBingoBonusWindow()
        {
            // The owner opens the bonus window and then calls PopupedBingoBonusWindow to resume
            // the effect chain.
            Call(BINGO_BONUS_HANDLE);
        }

        /// <summary>
        /// ビンゴボーナスウィンドウを開いた.
        /// </summary>
        public void PopupedBingoBonusWindow()
        {
            // Runs the stored continuation of the effect chain. It is then cleared so that it
            // cannot run twice.
            MyMonoBehaviour.SafePerform(m_callback);
            m_callback = null;
        }

        /// <summary>
        /// リンク.
        /// </summary>
        void OnFoodUrl()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            Call(FOOD_URL_HANDLE);
        }

        /// <summary>
        /// フード取得.
        /// </summary>
        /// <returns>フード.</returns>
        public FoodMasterVO GetSelectFood()
        {
            if (m_food == null) { return null; }
            // Returns the food shown in the panel, which OnSelect may have changed from the
            // preview food.
            return m_food.GetFoodMaster();
        }

        /// <summary>
        /// 大当たり.
        /// </summary>
        void OnBigHit()
        {
            Call(BIG_HIT_HANDLE);
        }

        /// <summary>
        /// バナー掲載外部サイトに飛ぶ.
        /// </summary>
        void OnBanner()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            Call(BANNER_HANDLE);
        }

        /// <summary>
        /// バナー掲載外部サイト取得.
        /// </summary>
        /// <returns>The banner URL.</returns>
        public string GetBannerUrl()
        {
            // Reads straight from the bingo data, so it needs m_bingo to be set.
            return m_bingo.GetBannerUrl();
        }

        /// <summary>
        /// Facebookでシェア.
        /// </summary>
        void OnShareFacebook()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            OnShare(FACEBOOK_HANDLE);
        }

        /// <summary>
        /// Twitterでシェア.
        /// </summary>
        void OnShareTwitter()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            OnShare(TWITTER_HANDLE);
        }

        /// <summary>
        /// LINEでシェア.
        /// </summary>
        void OnShareLine()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            OnShare(LINE_HANDLE);
        }

        /// <summary>
        /// シェア.
        /// </summary>
        /// <param name="handle">ハンドル.</param>
        void OnShare(string handle)
        {
            // Saves a screenshot to the share path and hands over the listener registered for the
            // chosen SNS handle.
            CaptureScreenshot(GameUtils.GetScreenShotPath(), GetListener(handle));
        }

        /// <summary>
        /// バック.
        /// </summary>
        public void OnBack()
        {
            PlaySe(Core.SoundManager.Se.Tap);
            // The tap sound always plays, but the window closes only in PREVIEW.
            if (m_state != State.PREVIEW) { return; }
            StartCloseAnimation();
        }
    }
}
