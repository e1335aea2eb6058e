/*
 * Drives one customer on the cooking screen through its states. Appear fades and hops the body in
 * at its CustomerStop. A delivery phase then counts scaled real time toward the order's time-up
 * and the bonus window, and OnComplete fades the body out while either showing a touchable money
 * object or finishing directly. Delivery events come from the DeliverySpace found on the stop's
 * balloon, and results go out through the callbacks installed by SetCallbacks. The onFinish
 * callback fires only once the exit fade has ended and Finish has also run, whichever comes last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Game.Common;
using Game.Lib;
using Game.VO;
using Game.Assets;

namespace Game.View.CookingParts
{
    /// <summary>
    /// お客
    /// </summary>
    public class Customer : MyMonoBehaviour
    {
        /// <summary>
        /// 状態
        /// </summary>
        private enum State
        {
            /// <summary>
            /// 無し
            /// </summary>
            WAIT,
            /// <summary>
            /// 出現中
            /// </summary>
            APPEAR,
            /// <summary>
            /// 配達中
            /// </summary>
            DELIVERY,
            /// <summary>
            /// お金のタッチ待ち
            /// </summary>
            MONEY,
            /// <summary>
            /// 終了
            /// </summary>
            FINISH,
        }

        // 客情報.
        private CustomerVO m_customerVO = null;
        // 自分の居る場所.
        private CustomerStop m_customerStop = null;
        // お金.
        private Money m_money = null;
        // 吹き出し.
        private GameObject m_balloon = null;
        // 配達スペース.
        private DeliverySpace m_deliverySpace = null;

        /// <summary>
        /// お客評価
        /// </summary>
        private CustomerVO.Evaluation m_evaluation = CustomerVO.Evaluation.EXCELENT;

        /// <summary>
        /// お金タッチイベント
        /// </summary>
        private Action<CustomerVO, Vector2> m_onTouchedMoney = null;
        /// <summary>
        /// お客の配達が完了した時点で実行するイベント
        /// </summary>
        private Action<Customer> m_onDeliveryCompleted = null;
        /// <summary>
        /// 商品が配達されたときに実行するイベント
        /// </summary>
        private Action<CommodityVO, Vector3> m_onDeliveried = null;
        /// <summary>
        /// 終了処理実行コールバック
        /// </summary>
        private Action<Customer> m_onFinish = null;
        /// <summary>
        /// 配達開始処理
        /// </summary>
        private Action<DeliverySpace> m_startDelivery = null;
        /// <summary>
        /// 配達ができないときに実行するイベント
        /// </summary>
        private Callback m_cantDelivery = null;
        /// <summary>
        /// ボーナスオーダー発生
        /// </summary>
        private Callback m_bonusOrder = null;

        /// <summary>
        /// 状態
        /// </summary>
        private State m_state = State.WAIT;

        /// <summary>
        /// エンドレスフラグ
        /// </summary>
        private bool m_isEndless = false;

        /// <summary>
        /// 出現カウンタ表示欄
        /// </summary>
        private GameObject m_endlessCustomerNumber = null;

        /// <summary>
        /// 体が生成済みかどうか
        /// </summary>
        private bool m_isCreatedBody = false;
        /// <summary>
        /// ボーナス処理を開始したかどうか
        /// </summary>
        private bool m_isStartedBonus = false;
        /// <summary>
        /// 戻るアニメーションが終了したかどうか
        /// </summary>
        private bool m_isReturned = false;

        /// <summary>
        /// ロールオーバ時のバディの(乗算する)色
        /// </summary>
        private static readonly Color ROLL_OVER_COLOR = new Color(0.53f, 0.53f, 0.53f, 1f);
        /// <summary>
        /// ロールアウト時のバディの(乗算する)色
        /// </summary>
        private static readonly Color ROLL_OUT_COLOR = new Color(1f, 1f, 1f, 1f);

        /// <summary>
        /// 描画リスト。一度だけ子の情報を取得しそれ以後はその情報を使い続ける。
        /// </summary>
        private List<SpriteRenderer> m_spriteRenderers = new List<SpriteRenderer>();

        /// <summary>
        /// 経過時間記録用のリアルタイム
        /// </summary>
        private float m_preRealTime = 0f;
        /// <summary>
        /// ステージ情報
        /// </summary>
        private IStageParamVO m_stageParam = null;

        /// <summary>
        /// Customerセットアップ
        /// </summary>
        /// <param name="value">客情報</param>
        public void SetCustomer(CustomerVO value)
        {
            // A null value leaves any previously set customer and cached evaluation unchanged.
            if (value == null) // 無ければ何もしない
            {
                return;
            }
            m_customerVO = value;
            // The starting evaluation is cached so Update can tell when it changes and swap
            // sprites only then.
            m_evaluation = m_customerVO.GetEvaluation();
        }
        /// <summary>
        /// 客情報を取得
        /// </summary>
        /// <returns>客情報</returns>
        public CustomerVO GetCustomer()
        {
            return m_customerVO;
        }
        /// <summary>
        /// ステージ情報をセット
        /// </summary>
        /// <param name="value">ステージ情報</param>
        public void SetStageParam(IStageParamVO value)
        {
            m_stageParam = value;
        }
        /// <summary>
        /// エンドレスモードに設定する
        /// </summary>
        public void SetEndless(bool v)
        {
            m_isEndless = v;
        }

        /// <summary>
        /// 更新
        /// </summary>
        private void Update()
        {
            // Timers run only in DELIVERY; frames in WAIT, APPEAR, MONEY and FINISH do nothing
            // here.
            if (m_state != State.DELIVERY)
            {
                return;
            }

            // Real time is used so waiting does not follow Time.timeScale; each delta is
            // multiplied by GameUtils.GetCookingTimeScale instead.
            float currentRealTime = Time.realtimeSinceStartup;
            float roundTime = currentRealTime - m_preRealTime;  // 処理間の経過時間
            m_preRealTime = currentRealTime;

            // オーダー中は常時注文失敗に向けて時間経過
            if (!m_customerVO.IsFinishedOrder())
            {
                // 待ち時間を加算する
                m_customerVO.AddCurrentWaitTime(roundTime * GameUtils.GetCookingTimeScale());

                // 注文不良なら終了
                if (m_customerVO.IsTimeUp())
                {
                    // A timed-out order ends the customer as a failure and skips the bonus checks
                    // for this frame.
                    OnComplete(false);
                    return;
                }
                else
                {
                    // 表情切り替え判定
                    CustomerVO.Evaluation evaluation = m_customerVO.GetEvaluation();
                    if (m_evaluation != evaluation)
                    {
                        // The change voice plays only when the new evaluation has a greater enum
                        // value than the stored one; in both directions the stored value and the
                        // sprites are updated.
                        if (m_evaluation < evaluation)
                        {
                            PlaySe(m_customerVO.GetChangeEvaluationVoice());
                        }
                        m_evaluation = evaluation;
                        ChangeSprites();
                    }
                }
            }

            // ボーナスオーダーが完了していないなら、出現時間チェックを行う。
            if (!m_customerVO.IsFinishedBonusOrder())
            {
                // ボーナス吹き出し出現時間なら、ボーナス注文処理を行う
                m_customerVO.AddCurrentBonusWaitTime(roundTime * GameUtils.GetCookingTimeScale());
                // The bonus timer keeps running after the main order is finished, as long as the
                // bonus order is not, and StartBonusDelivery ignores repeat calls.
                if (m_customerVO.PassBonusAppearTime())
                {
                    StartBonusDelivery();
                }

                // ボーナスに失敗したらボーナス終了処理
                if (m_customerVO.IsBonusTimeUp())
                {
                    // OnBonusTimeUp ends the customer only if the main order was already
                    // completed; otherwise delivery goes on without the bonus.
                    OnBonusTimeUp();
                }
            }
        }

        /// <summary>
        /// 顧客ボディを生成する
        /// </summary>
        public void ChangeSprites()
        {
            // VOの状態をもとに、絵柄を切り替える
            if (m_customerVO == null) // 無ければ何もしない
            {
                return;
            }

            // 体スプライト描画リスト
            List<string> partsNames = m_customerVO.GetPrefabPartNames();
            
            // count is the part index. Part i goes under the child Position0(i+1), so index 0 goes
            // under Position01 and index 3 under Position04, and i is also its sorting order in
            // the Kitchen layer.
            int count = 0;
            foreach (string partsName in partsNames)
            {
                // The first call builds every part; later calls, such as the evaluation change in
                // Update, rebuild only the fourth part (index 3).
                if (!m_isCreatedBody || count == 3)
                {
                    // 体が未生成か、または4番目のパーツの時生成する
                    Transform parent = transform.Find("Position0" + (count + 1));
                    if (parent != null)
                    {
                        // 子を全消しする。
                        UnityUtils.RemoveAllChildren(parent);

                        // Existing children are removed first so a rebuilt part replaces the
                        // previous one under that position.
                        GameObject part = AssetBundlesStorehouse.GetInstance.GetGameObject(partsName, parent, true);

                        if (part != null)
                        {
                            // Renderers are only ever appended here, and ChangeColor skips null
                            // entries in the list.
                            m_spriteRenderers.Add(part.GetComponent<SpriteRenderer>());
                            part.transform.localScale = Vector3.one;
                            UnityUtils.ChangeSortingAndOrderInLayers(part,"Kitchen", count);
                        }
                    }
                }
                count++;
            }
            // Set after the loop so the first call builds all parts even though count reaches 3
            // during it.
            m_isCreatedBody = true;
        }
        /// <summary>
        /// 利用場所を指定する
        /// </summary>
        /// <param name="value">利用場所</param>
        public void SetCustomerStop(CustomerStop value)
        {
            m_customerStop = value;
        }
        /// <summary>
        /// 到着順番を指定する
        /// </summary>
        /// <param name="value">値</param>
        public void SetArrivalNumber(int value)
        {
            // Ignored until SetCustomer has supplied a VO.
            if (m_customerVO == null)
            {
                return;
            }
            m_customerVO.SetArrivalNumber(value);
        }
        /// <summary>
        /// 出現
        /// </summary>
        public void Appear()
        {
            // Appear uses m_customerVO and m_customerStop without null checks, so SetCustomer and
            // SetCustomerStop must have run first.
            m_customerVO.Reset();

            m_state = State.APPEAR;
            // Alpha starts at 0 so the body is invisible when activated; AppearCustomer raises it
            // during the animation.
            UnityUtils.SetAlphas(m_spriteRenderers, 0f);
            gameObject.SetActive(true);
            SetParent(gameObject, m_customerStop.GetStopParent());
            // Registering with the stop lets CustomerStop.GetCustomer return this customer, which
            // CustomerManager.ExistCustomerOrder reads.
            m_customerStop.SetCustomer(this);
            // The entry animation runs for 2.5 seconds, with elapsed time passed to AppearCustomer
            // on each step, and then OnAppeared starts delivery.
            LoopRun(2.5f, (time) => { AppearCustomer(2.5f, time); }, OnAppeared, true);

            // This coroutine wires up the balloon and its DeliverySpace a few frames later, and
            // StartDelivery, reached at the end of the 2.5 second animation, uses that delivery
            // space.
            StartCoroutine(GenerateBalloon());
        }

        /// <summary>
        /// 登場アニメーション
        /// </summary>
        private void AppearCustomer(float animationTime, float time)
        {
            // Once the state has left APPEAR, for example after ForceFinish, the remaining
            // animation steps no longer move the body.
            if (m_state != State.APPEAR)
            {
                return;
            }
            // Progress is time / animationTime clamped to 1: at time 1.25 of 2.5 it is 0.5.
            MoveCustomer(Mathf.Min(1f, (time / animationTime)));
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        private void Return(bool isComplete)
        {
            // A completed order fades out over 2 seconds and a failed one over 1 second.
            float animationTime = (isComplete) ? 2f : 1f;
            LoopRun(animationTime, (time) => { ReturnCustomer(animationTime, time);}, OnReturned, true);
        }
        /// <summary>
        /// 退出アニメーション
        /// </summary>
        private void ReturnCustomer(float animationTime,float time)
        {
            // Progress runs from 1 down to 0 in fade mode, so only alpha changes and the customer
            // fades where it stands, with no hop or scaling.
            MoveCustomer(Mathf.Max(0f, (1f - (time / animationTime))), true);
        }

        /// <summary>
        /// 退出完了
        /// </summary>
        private void OnReturned()
        {
            // The flag tells Finish that the fade is over; while money is waiting to be touched,
            // OnTouchedMoney calls Finish instead.
            m_isReturned = true;
            if (m_state == State.MONEY)
            {
                return;
            }
            Finish();
        }

        /// <summary>
        /// 客移動アニメーション
        /// </summary>
        /// <param name="value">0:姿なし 1:最終状態</param>
        private void MoveCustomer(float value, bool isFade = false)
        {
            UnityUtils.SetAlphas(m_spriteRenderers, value);

            if (isFade)
            {
                return;
            }

            // スケール
            SetLocalScale(transform, new Vector2(0.7f + (value * 0.3f), 0.7f + (value * 0.3f)));

            // value is both alpha and progress. Scale runs from 0.7 to 1.0, and y draws two hops
            // of height 10: 0.25 gives 10, 0.5 gives 0, 0.75 gives 10 and 1 gives 0. Value 0.3
            // falls in the second quarter and gives -(0.3 - 0.5) * 40 = 8.
            float y = value * 4;
            if (y < 1)
            {
                y = value * 40f;
            }
            else if (y < 2)
            {
                y = -(value - (1f / 4f) * 2) * 40f;
            }
            else if (y < 3)
            {
                y = (value - 0.5f) * 40f;
            }
            else
            {
                y = -(value - 1f) * 40f;
            }
            SetLocalPositionY(transform, y);
        }

        /// <summary>
        /// 吹き出し生成
        /// </summary>
        private IEnumerator GenerateBalloon()
        {
            // Waits one frame before reading the balloon and another before looking up its
            // DeliverySpace; if either is missing, m_deliverySpace stays null and the later null
            // checks apply.
            yield return null;

            m_balloon = m_customerStop.GetBalloon();
            if (m_balloon == null)
            {
                yield break;
            }

            yield return null;

            m_deliverySpace = GetComponent<DeliverySpace>(m_balloon, false);

            if (m_deliverySpace == null)
            {
                yield break;
            }

            // The stage's cant-delivery callback goes straight to the delivery space, while the
            // other events route through this customer's handlers.
            m_deliverySpace.SetOnDeliveried(OnDeliveried);
            m_deliverySpace.SetCantDelivery(m_cantDelivery);
            m_deliverySpace.SetOnRollover(OnRollover);
            m_deliverySpace.SetOnRollout(OnRollout);
            m_deliverySpace.SetOnStartDelivery(OnStartDelivery);
            m_deliverySpace.SetCustomer(m_customerVO);
        }
        
        /// <summary>
        /// 配達された時に実行されるイベント
        /// </summary>
        /// <param name="commodity">商品情報</param>
        private void OnDeliveried(CommodityVO commodity)
        {
            // The commodity is added to the VO first so the completion checks below already see
            // it.
            m_customerVO.AddCommodity(commodity);

            // お客の配送が完了したタイミングで、それまで表示されていた色番号を消す
            if (m_customerVO.IsCompletedOrder())
            {
                // Completing the main order opens the bonus order at once, without waiting for the
                // bonus appear time counted in Update.
                if(m_deliverySpace != null) 
                    m_deliverySpace.FinishDelivery();

                // ボーナス配達を開始する
                StartBonusDelivery();
            }

            // ボーナスオーダーが完遂したならボーナス配達終了
            if (m_customerVO.ExistBonus() && m_customerVO.IsCompletedBonusOrder())
            {
                if (m_deliverySpace != null)
                {
                    m_deliverySpace.FinishBonusDelivery();
                }
            }

            // Listeners get a point 110 units above the delivery space, or the origin when there
            // is none.
            SafePerform(m_onDeliveried, commodity, GetComboEffectPos());

            // お客が消えていたら終了
            if (m_customerVO.IsFinished())
            {
                // The VO decides whether this delivery ends the customer; if it does, the customer
                // leaves as a success.
                OnComplete(true);
            }
        }

        /// <summary>
        /// 配達開始
        /// </summary>
        private void StartDelivery()
        {
            m_state = State.DELIVERY;
            SetActive(m_deliverySpace, true);
            m_deliverySpace.StartDelivery();

            // Restarting the real-time mark keeps the appear animation out of Update's first
            // waiting-time delta.
            m_preRealTime = Time.realtimeSinceStartup;

            ShowArrivalNumber();
        }

        /// <summary>
        /// 配達を開始
        /// </summary>
        private void OnStartDelivery()
        {
            SafePerform(m_startDelivery, m_deliverySpace);
        }

        /// <summary>
        /// ボーナス配達開始
        /// </summary>
        private void StartBonusDelivery()
        {
            // ボーナス発生
            // 二度呼ばれることは防いでいるが、可読性のためにこの場でも判定をおこなう。
            if (m_isStartedBonus)
            {
                // Both Update and OnDeliveried call this, so the flag limits the balloon, voice
                // and stage notification to a single run.
                return;
            }
            // 吹き出しタイマー完了判定
            if (m_customerVO.IsFinishedBonusOrder())
            {
                return;
            }
            // 操作無効期間ならボーナス処理を発生させないようにフードを切り離す
            if (m_stageParam != null && m_stageParam.IsOperationDisable())
            {
                // While operations are disabled the bonus food is detached from the VO and the
                // flag stays unset, so no bonus balloon or notification is produced.
                m_customerVO.SetBonusFood(null);
                return;
            }

            m_isStartedBonus = true;

            // 吹き出し出現
            if (m_deliverySpace != null)
            {
                // The bonus balloon and voice need the delivery space, but the stage is notified
                // even without one.
                m_deliverySpace.StartBonusDelivery();
                PlaySe(m_customerVO.GetVoice(PersonMasterVO.Voice.REQUEST_BONUS));
            }

            // ボーナスオーダー発生をステージ側に通知
            SafePerform(m_bonusOrder);
        }

        /// <summary>
        /// 配達部分
        /// </summary>
        private void OnRollover()
        {
            // ROLL_OVER_COLOR multiplies each colour channel by 0.53, and ROLL_OUT_COLOR restores
            // white; both carry alpha 1, so they also overwrite any fade alpha.
            ChangeColor(ROLL_OVER_COLOR);
        }

        /// <summary>
        /// 配達不可部分
        /// </summary>
        private void OnRollout()
        {
            ChangeColor(ROLL_OUT_COLOR);
        }

        /// <summary>
        /// 体のスプライトの色を変更する
        /// </summary>
        /// <param name="color">色</param>
        private void ChangeColor(Color color)
        {
            // レンダラのスプライトリストをチェック
            foreach (SpriteRenderer renderer in m_spriteRenderers)
            {
                // 無効であれば色変更しない
                if(renderer == null)
                    continue;

                // 顔とボディの乗算カラーを変更
                renderer.color = color;
            }
        }

        /// <summary>
        /// 登場が完了したとき
        /// </summary>
        private void OnAppeared()
        {
            // Only a customer still in APPEAR starts delivering; one already ended during the
            // animation is left alone.
            if (m_state == State.APPEAR)
            {
                PlaySe(m_customerVO.GetVoice(PersonMasterVO.Voice.COME));
                StartDelivery();
            }
        }

        /// <summary>
        /// エンドレスモード時のみ、出現順番を見た目に表示する
        /// </summary>
        void ShowArrivalNumber()
        {
            if (!m_isEndless)
            {
                return;
            }

            // Only arrival numbers 10, 20, 30 and so on show the counter; any other number, such
            // as 15, hides an existing one.
            int arrivalCounter = m_customerVO.GetArrivalNumber();

            // 10人ごとに登場
            if ((arrivalCounter % 10) != 0)
            {
                SetActive(m_endlessCustomerNumber, false);
                return;
            }

            if (m_endlessCustomerNumber == null)
            {
                // The counter object is created once under the balloon and then reused until
                // OnComplete destroys it.
                m_endlessCustomerNumber = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Stage/Common/Particle/Endless_count", m_balloon.transform, true);
            }
            Text txt = m_endlessCustomerNumber.GetComponentInChildren<Text>();
            SetText(txt, m_customerVO.GetArrivalNumber());
        }

        /// <summary>
        /// 披露したアイテムの位置
        /// </summary>
        /// <returns>位置</returns>
        private Vector3 GetComboEffectPos()
        {
            if (m_deliverySpace == null)
            {
                return Vector3.zero;
            }
            return m_deliverySpace.transform.position + new Vector3(0f, 110f, 0f);
        }

        /// <summary>
        /// 終了処理
        /// オーダーの成功/失敗をここで分岐処理
        /// </summary>
        private void OnComplete(bool isComplete)
        {
            // Runs for success and failure alike: the delivery space is closed and the endless
            // counter removed, then the reward and the exit fade start together.
            PlaySe(m_customerVO.GetCompleteVoice());

            if (m_deliverySpace != null)
            {
                m_deliverySpace.Finish();
            }
            if (m_endlessCustomerNumber != null)
            {
                Destroy(m_endlessCustomerNumber);
            }
            SetActive(m_deliverySpace, false);

            // ShowMoney may call Finish at once, before the fade begins, in which case onFinish
            // waits for OnReturned.
            ShowMoney(); // お金
            Return(isComplete);
            // By now ShowMoney has set the state to MONEY or FINISH, which the manager's
            // IsFinishedDelivery check reads.
            SafePerform(m_onDeliveryCompleted, this);
        }

        /// <summary>
        /// 報酬の表示
        /// </summary>
        private void ShowMoney()
        {
            // エンドレスなら終了
            if (m_isEndless)
            {
                // Endless customers never show money, and customers with zero or negative profit
                // finish at once.
                Finish();
                return;
            }
            // 不良客なら終了
            if (m_customerVO.GetProfit() <= 0)
            {
                Finish();
                return;
            }
            // 報酬場所表示
            GameObject moneyParent = null;
            // With no stop or no Money component the customer also finishes without a reward.
            if (m_customerStop != null)
            {
                moneyParent = m_customerStop.GetMoney();
            }
            SetActive(moneyParent, true);
            m_money = GetComponent<Money>(moneyParent, false);

            // 報酬なし
            if (m_money == null)
            {
                Finish();
                return;
            }

            // This is the only place the state becomes MONEY; the Money object is given
            // OnTouchedMoney to call.
            m_state = State.MONEY;
            m_money.SetParam(OnTouchedMoney);
            m_money.SetCustomerVO(m_customerVO);
        }

        /// <summary>
        /// ボーナス時間切れの時、ボーナス吹き出しが消去されて、終了処理に入る。
        /// </summary>
        private void OnBonusTimeUp()
        {
            // Closes the bonus balloon; if the main order is not yet complete, the customer keeps
            // waiting and its own time-up still applies.
            m_deliverySpace.FinishBonusDelivery();
            if (m_customerVO.IsCompletedOrder())
            {
                OnComplete(true);
            }
        }

        /// <summary>
        /// 終了
        /// </summary>
        private void Finish()
        {
            // Finish can run twice, once from ShowMoney or the money touch and again from
            // OnReturned; onFinish fires only on a run that follows the end of the fade.
            if (m_customerStop != null)
            {
                m_customerStop.ReturnCustomer(this);
            }
            m_state = State.FINISH;
            if (!m_isReturned)
            {
                return;
            }
            SafePerform(m_onFinish, this);
        }

        /// <summary>
        /// 終了処理を強制的に実行します。
        /// </summary>
        public void ForceFinish()
        {
            // お金が表示されている場合はお金のタッチを実行
            if (m_state == State.MONEY)
            {
                // A waiting money object is treated as touched, so the reward callback still
                // fires.
                OnTouchedMoney();
                return;
            }
            // 既に終了している場合は何もしない
            if (m_state == State.FINISH)
            {
                return;
            }
            // Any other state ends the customer as a failed order.
            OnComplete (false);
        }

        /// <summary>
        /// 配達中か判定
        /// </summary>
        /// <returns>True:配達中</returns>
        public bool IsDelivery()
        {
            return (m_state == State.DELIVERY);
        }

        /// <summary>
        /// 終了しているかどうか
        /// </summary>
        /// <returns>終了判定</returns>
        public bool IsFinished()
        {
            return (m_state == State.FINISH);
        }

        /// <summary>
        /// お金が表示中か？
        /// </summary>
        /// <returns>お金表示中か</returns>
        public bool IsFinishedDelivery()
        {
            // MONEY counts as well, so the manager treats a customer whose reward is still
            // untouched as done delivering.
            return (IsFinished() || m_state == State.MONEY);
        }

        /// <summary>
        /// お金をタッチした
        /// </summary>
        private void OnTouchedMoney()
        {
            // お金の位置取得
            Vector2 moneyPos = Vector2.zero;
            if (m_money != null)
            {
                // Only x and y of the money's world position are passed on; the origin is used
                // when there is no money object.
                moneyPos = new Vector2(m_money.transform.position.x, m_money.transform.position.y);
            }
            SetActive(m_money, false);
            SafePerform(m_onTouchedMoney, m_customerVO, moneyPos);
            Finish();
        }

        /// <summary>
        /// 設定
        /// </summary>
        /// <param name="onTouchedMoney">お金イベント</param>
        /// <param name="onDeliveryCompleted">配達終了イベント</param>
        /// <param name="onDeliveried">商品配達イベント</param>
        /// <param name="startDelivery">配達開始イベント</param>
        /// <param name="cantDelivery">配達不可イベント</param>
        /// <param name="bonusOrder">ボーナス発生時</param>
        public void SetCallbacks(Action<CustomerVO, Vector2> onTouchedMoney,
                                      Action<Customer> onDeliveryCompleted,
                                      Action<CommodityVO, Vector3> onDeliveried,
                                      Action<DeliverySpace> startDelivery,
                                      Callback cantDelivery,
                                      Callback bonusOrder,
                                      Action<Customer> onFinish)
        {
            // onFinish is the last event a customer raises; CustomerManager uses it to drop and
            // destroy this object.
            m_onTouchedMoney = onTouchedMoney;
            m_onDeliveryCompleted = onDeliveryCompleted;
            m_onDeliveried = onDeliveried;
            m_startDelivery = startDelivery;
            m_cantDelivery = cantDelivery;
            m_bonusOrder = bonusOrder;
            m_onFinish = onFinish;
        }

        /// <summary>
        /// 指定時間が過ぎたかどうか
        /// </summary>
        /// <param name="time">経過時間</param>
        /// <returns>指定時間が過ぎたかどうか</returns>
        public bool PassAppearTime(float time)
        {
            // Asks the VO whether its appear time has been reached at the manager's elapsed time.
            return m_customerVO.PassAppearTime(time);
        }

        /// <summary>
        /// 停止位置を取得
        /// </summary>
        /// <returns>停止位置</returns>
        public Vector3 GetStopPosition()
        {
            if (m_customerStop == null)
            {
                return Vector3.zero;
            }
            return m_customerStop.GetStopPosition();
        }
    }
}
