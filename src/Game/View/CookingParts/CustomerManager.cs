/*
 * Spawns and schedules a stage's customers through a lazily created singleton kept across scene
 * loads. SetCustomers turns VOs into a wave of Customer objects at the left or right generate
 * position. After StartComing, each Update advances a scaled real-time clock and seats due
 * customers at the lowest-ordered free CustomerStop. Customer events are relayed to the stage's
 * callbacks, and finish fires once the wave is empty and every active customer is done delivering.
 * In endless mode an emptied wave is refilled with cloned VOs of one group at a rising rate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Common;
using Game.Lib;
using Game.VO;
 
namespace Game.View.CookingParts
{
	/// <summary>
	/// 客の生成管理
	/// </summary>
	public class CustomerManager : MyMonoBehaviour
	{
        // シングルトンインスタンス
        public static CustomerManager s_instance = null;

		// 親となるゲームオブジェクト
		private static GameObject m_parent = null;

        /// <summary>
        /// コンストラクタ保護
        /// </summary>
        protected CustomerManager() 
        {
            // Only logs when an instance already exists; construction still goes ahead.
            if (s_instance != null)
            {
                DebugLog("CustomerManager is singleton.");
            }
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~CustomerManager() { }

        /// <summary>
        /// インスタンス取得
        /// </summary>
		public static CustomerManager GetInstance()
		{
			// 存在しなければ生成する
			if (s_instance == null)
			{
				// ゲームオブジェクトを生成する
				m_parent = new GameObject("CustomerManager");

				// Managerコンポーネントをゲームオブジェクトに追加する
				CustomerManager manager = m_parent.AddComponent<CustomerManager>();

				// インスタンスを生成
				s_instance = manager;

				// シーンを跨いで破壊しないようにする
				DontDestroyOnLoad(m_parent);
			}
			// The first call creates a GameObject named CustomerManager, adds this component and
			// marks it DontDestroyOnLoad, so later calls and later scenes get the same instance.
			return s_instance;
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public void Dispose()
		{
			// Destroys the holder GameObject and this component with it.
			Destroy(m_parent);
		}

		/// <summary>
		/// 顧客リスト
		/// </summary>
		private List<CustomerVO> m_freeCustomers = new List<CustomerVO>();
		/// <summary>
		/// 今回のウェーブ客リスト
		/// </summary>
		private List<Customer> m_currentWaveCustomers = new List<Customer>();
		/// <summary>
		/// アクティブな客リスト
		/// </summary>
		private List<Customer> m_activeCustomers = new List<Customer>();

		/// <summary>
		/// 客が生成されたときに実行
		/// </summary>
		private Callback m_onAppearedCustomer = null;
		/// <summary>
		/// 終了実行
		/// </summary>
		private Callback m_finish = null;
		/// <summary>
		/// 配達開始
		/// </summary>
		private Action<DeliverySpace> m_startDelivery = null;
		/// <summary>
		/// 配達終了
		/// </summary>
		private Action<Customer> m_deliveryCompleted = null;
		/// <summary>
		/// 商品配達通知
		/// </summary>
		private Action<CommodityVO, Vector3> m_onDeliveried = null;
		/// <summary>
		/// お金タッチ
		/// </summary>
		private Action<CustomerVO, Vector2> m_touchedMoney = null;
		/// <summary>
		/// 配達不可
		/// </summary>
		private Callback m_cantDelivery = null;
		/// <summary>
		/// ボーナスオーダー発生時
		/// </summary>
		private Callback m_bonusOrder = null;

		/// <summary>
		/// 客の置き場所リスト
		/// </summary>
		private List<CustomerStop> m_customerStops = new List<CustomerStop>();

		/// <summary>
		/// エンドレスモードレート
		/// </summary>
		private float m_endlessRate = 1.0f;

		/// <summary>
		/// エンドレスモードか
		/// </summary>
		private bool m_isEndless = false;

		/// <summary>
		/// 現在の経過時間
		/// </summary>
		private float m_totalTime = 0f;

		/// <summary>
		/// 処理開始
		/// </summary>
		private bool m_isStarted = false;

		/// <summary>
		/// 処理が終了したか？
		/// </summary>
		private bool m_isFinished = false;

		/// <summary>
		/// 出現位置（左）
		/// </summary>
		private Transform m_generatePosLeft = null;

		/// <summary>
		/// 出現位置（右）
		/// </summary>
		private Transform m_generatePosRight = null;

		/// <summary>
		/// エンドレスの出現波カウンタを表す数値（増えると客の多さが増える。やがて無限になる。）
		/// </summary>
		private int m_waveCounter = 0;

		/// <summary>
		/// 現在まで出現した客のカウンタ
		/// </summary>
		private int m_appearCustomerCounter = 0;

		/// <summary>
		/// リアルタイム経過時間記録用変数
		/// </summary>
		private float m_preRealTime = 0f;

		/// <summary>
		/// ステージ情報
		/// </summary>
		private IStageParamVO m_stageParam = null;

        /// <summary>
        /// 更新
        /// </summary>
		private void Update()
		{
			// Nothing runs before StartComing, or after the finish callback or ForceFinish.
			if (!m_isStarted || m_isFinished)
			{
				return;
			}

			// Real time scaled by GameUtils.GetCookingTimeScale builds m_totalTime, which each
			// customer's PassAppearTime compares against.
			float currentRealTime = Time.realtimeSinceStartup;
			float roundTime = currentRealTime - m_preRealTime;	// 処理間の経過時間
			m_preRealTime = currentRealTime;

			m_totalTime += roundTime * GameUtils.GetCookingTimeScale();

			// The finish check runs before spawning, so a frame that ends the stage seats nobody.
			if (FinishJudgment())
			{
				return;
			}
			AppearCustomers();

		}

		/// <summary>
		/// 出現した顧客が完了しているか
		/// </summary>
		/// <returns>完了しているか</returns>
		private bool FinishJudgment()
		{
			// 残りの顧客が残っていたら終了判定しない
			if (m_currentWaveCustomers.Count != 0)
			{
				return false;
			}

            // 配達終了していない人が、m_activeCustomerに一人だけ残っている可能性を考慮
            if (m_activeCustomers.FindAll(delegate(Customer a)
			{
				// Customers in MONEY or FINISH count as done, so one still waiting for its reward
				// touch does not hold up the finish.
				return (!a.IsFinishedDelivery());
			}).Count != 0)
			{
				return false;
			}
			OnFinish();
			return true;
		}

		/// <summary>
		/// 終了
		/// </summary>
		private void OnFinish()
		{
			// The flag limits the callback to one call; ForceFinish sets it too, which suppresses
			// the callback.
			if (m_isFinished)
			{
				return;
			}
			m_isFinished = true;

			SafePerform(m_finish);
		}

		/// <summary>
		/// 完了を待った後、コールバックを呼ぶ
		/// </summary>
		/// <param name="callback">コールバック</param>
		public IEnumerator WaitForFinish(Callback callback)
		{
			// Polls each frame until OnFinishCustomer has removed every active customer, which
			// happens after each one's exit fade and Finish, and then runs the callback.
			while (m_activeCustomers.Count > 0)
			{
				yield return null;
			}
			SafePerform(callback);
		}

		/// <summary>
		/// 客が生成されたときに実行
		/// </summary>
		/// <param name="callback">実行するメソッド</param>
		public void SetOnAppearedCustomer(Callback callback)
		{
			m_onAppearedCustomer = callback;
		}

		/// <summary>
		/// 終了実行
		/// </summary>
		/// <param name="callback">実行するメソッド</param>
		public void SetFinish(Callback callback)
		{
			m_finish = callback;
		}

		/// <summary>
		/// 一人のお客が配達を終了した時に実行する
		/// </summary>
		/// <param name="value">値</param>
		public void SetDeliveryCompleted(Action<Customer> value)
		{
			m_deliveryCompleted = value;
		}

		/// <summary>
		/// 配達された時に実行
		/// </summary>
		/// <param name="value">商品と披露位置情報</param>
		public void SetOnDeliveried(Action<CommodityVO, Vector3> value)
		{
			m_onDeliveried = value;
		}

		/// <summary>
		/// お金タッチ時に実行
		/// </summary>
		/// <param name="callback">実行するメソッド</param>
		public void SetTouchedMoney(Action<CustomerVO, Vector2> callback)
		{
			m_touchedMoney = callback;
		}

		/// <summary>
		/// 配達開始条件が成立した時に実行
		/// </summary>
		/// <param name="startDelivery">実行するメソッド</param>
		public void SetStartDelivery(Action<DeliverySpace> startDelivery)
		{
			m_startDelivery = startDelivery;
		}

		/// <summary>
		/// 配達を行おうとしたが、可能な食べ物がないなら発動するイベント
		/// </summary>
		/// <param name="cantDelivery">配達不可時</param>
		public void SetCantDelivery(Callback cantDelivery)
		{
			m_cantDelivery = cantDelivery;
		}

		/// <summary>
		/// ボーナスオーダー発生時のイベント
		/// </summary>
		/// <param name="bonusOrder">ボーナスオーダー発生時</param>
		public void SetBonusOrder(Callback bonusOrder)
		{
			m_bonusOrder = bonusOrder;
		}

		/// <summary>
		/// ステージ情報
		/// </summary>
		public void SetStageParam(IStageParamVO value)
		{
			m_stageParam = value;
		}

		/// <summary>
		/// エンドレスに設定する
		/// </summary>
		public void SetEndless(bool v)
		{
			m_isEndless = v;
		}

		/// <summary>
		/// 顧客を設定する
		/// </summary>
		/// <param name="customers">顧客リスト</param>
		public void SetCustomers(List<CustomerVO> customers)
		{
			// The first wave is built here and reads m_isEndless, so SetEndless affects it only if
			// called before; in normal mode these VOs are used directly.
			m_freeCustomers = customers;
			SetGeneratePos();
			SetNextWaveCustomers();
		}

		/// <summary>
		/// お客さん登場開始
		/// </summary>
		public void StartComing()
		{
			// Stops are read from the scene here, so they must exist by now. Setting m_waveCounter
			// to 1 makes the next endless wave pick a random group rather than the minimum.
			SetStopPos();
			m_isStarted = true;
			m_isFinished = false;
			m_totalTime = 0f;
			m_preRealTime = Time.realtimeSinceStartup;
			m_endlessRate = 1f;
			m_waveCounter = 1;
			m_appearCustomerCounter = 0;
		}

		/// <summary>
		/// 生成位置のセットアップ
		/// </summary>
		private void SetGeneratePos()
		{
			// 生成ポジション検索
			GameObject generatePos = GameObject.Find("Position_customer_generator");
			if(generatePos == null)
			{
				return;
			}
			// If the generator object is missing, both positions stay null and GetGeneratePosition
			// returns null.
			m_generatePosLeft = generatePos.transform.FindChild("Pos_left");
			m_generatePosRight = generatePos.transform.FindChild("Pos_right");
		}

		/// <summary>
		/// 停止位置のセットアップ
		/// </summary>
		private void SetStopPos()
		{
			// ストップポジション情報を順番読み込み
			GameObject stopParent = GameObject.Find("Position_customer_stop");
			// Stops are sorted by GetOrder ascending, so orders 3, 1, 2 become 1, 2, 3 and the
			// free-stop search fills the lowest order first.
			CustomerStop[] list = GetComponentsInChildren<CustomerStop>(stopParent, false);
			m_customerStops.AddRange(list);
			m_customerStops.Sort((a, b) => {					// 並び順で昇順ソート
				return a.GetOrder() - b.GetOrder();
			});
		}

		/// <summary>
		/// お客さんを生成
		/// </summary>
		private void AppearCustomers()
		{
			// お客スポット取得
			CustomerStop customerStop = GetFreeCustomerStop();
			if (customerStop == null)
			{
				return;
			}

			// 出現処理
			Customer newCustomer = null;
			// Wave customers are tried in list order, and the first whose appear time has passed
			// takes the stop, so one not yet due does not block a later one that is.
			foreach (Customer customer in m_currentWaveCustomers)
			{
				// 今回のお客リストから表示に成功したお客を返す
				if (AppearCustomer(customer, customerStop))
				{
					newCustomer = customer;
					SafePerform(m_onAppearedCustomer);
					break;
				}
			}
			if (newCustomer != null) // お客生成成功
			{
				// 表示中お客に登録
				m_activeCustomers.Add(newCustomer);
				// 今回のお客リストから削除
				m_currentWaveCustomers.Remove(newCustomer);
				// Recursion seats more customers in the same frame until no stop is free or nobody
				// is due.
				AppearCustomers();
				return;
			}

			// 今回のお客が終了したのでエンドレス処理
			if (m_isEndless && m_currentWaveCustomers.Count == 0)
			{
				// An empty endless wave is refilled at once; the new customers are tried from the
				// next frame on.
				SetNextWaveCustomers();
			}
		}

		/// <summary>
		/// お客生成
		/// </summary>
		/// <param name="customer">お客情報</param>
		/// <param name="customerStop">客の停止位置</param>
		private bool AppearCustomer(Customer customer, CustomerStop customerStop)
		{
			// Null entries, such as a prefab CreateCustomer failed to build, are never seated.
			if (customer == null)
			{
				return false;
			}
			if (customerStop == null)
			{
				return false;
			}
			if (!customer.PassAppearTime(m_totalTime))
			{
				return false;
			}
			// ステージ情報
			customer.SetStageParam(m_stageParam);
			// 客の停止位置
			customer.SetCustomerStop(customerStop);
			// 表示欄
			customer.SetArrivalNumber(m_appearCustomerCounter + 1);
			// 出現
			customer.Appear();
			// Arrival numbers start at 1 and are set before Appear, so the tenth seated customer
			// gets 10 and shows the endless counter.
			m_appearCustomerCounter++;
			return true;
		}

		/// <summary>
		/// 利用していない客の停止位置取得
		/// </summary>
		/// <returns>客の停止位置</returns>
		private CustomerStop GetFreeCustomerStop()
		{
			// Returns the first free stop in sorted order, or null when all are taken.
			return m_customerStops.Find(a => {
				return a.IsFree();
			});
		}

		/// <summary>
		/// 客の停止位置リスト取得
		/// </summary>
		/// <returns>客の停止位置リスト</returns>
		private List<CustomerStop> GetCustomerStops()
		{
			return m_customerStops;
		}

		/// <summary>
		/// 指定したフードの注文が、現在のお客保有情報にあるかどうかチェック
		/// </summary>
		public bool ExistCustomerOrder(int foodstuffType)
		{
			List<CustomerStop> stops = GetCustomerStops();
			if (stops == null)
			{
				return false;
			}

			// 料理したフードを利用する条件が、現在のお客保有情報にあるかチェック
			foreach (CustomerStop stop in stops)
			{
				if(stop == null)
				{
					continue;
				}
				
				if (stop.IsFree())
				{
					continue;
				}

				Customer customer = stop.GetCustomer();
				if(customer == null)
				{
					continue;
				}

				// Only seated customers in DELIVERY count; customers still appearing or showing
				// money are ignored.
				if (!customer.IsDelivery()) 
				{
					continue;
				}
				CustomerVO customerVO = customer.GetCustomer();
				if (customerVO == null)
				{
					continue;
				}
				// お客のオーダーに該当のフードが含まれるのか判定
				if (customerVO.ExistFoodstuffOfCurrentOrder(foodstuffType))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 次回ウェーブのお客をセットする
		/// </summary>
		private void SetNextWaveCustomers()
		{
			List<CustomerVO> customers = null;
			if (m_isEndless)
			{
				List<CustomerVO> endlessCustomer = new List<CustomerVO>();// 暫定でエンドレス行動が確定していない場合.

				// ウェーブカウンタ(ゼロから開始する)によって、客の種類を減らして、少ない種類を増やして
				// 一定数から常に二種類の客を出すようにする。
				int customerGroupType = GetMinGroupType();
				// With counter 0 the lowest group type is used; from counter 1 on, a random higher
				// group is chosen.
				if (m_waveCounter > 0)
				{
					System.Random random = new System.Random();
					// System.Random's upper bound is exclusive, so the +1 makes the maximum group
					// eligible while the minimum is excluded: groups 1 to 3 give 2 or 3. If all
					// share one group, the pick matches nobody and the fallback below applies.
					customerGroupType = random.Next(GetMinGroupType() + 1, GetMaxGroupType() + 1);
				}

				endlessCustomer = m_freeCustomers.FindAll(delegate (CustomerVO customer) { // 条件取得
					return (customer.GetGroupType() == customerGroupType);
				});

				// When no VO matches the chosen group, the whole free list is used.
				if (endlessCustomer.Count == 0)
				{
					endlessCustomer = m_freeCustomers;
				}

				// ウェーブで出現する度に頻度を高くする
				m_endlessRate = 1f - (m_waveCounter * 0.03f);
				m_endlessRate = Mathf.Max(0.025f, m_endlessRate);

				m_waveCounter++;

				customers = new List<CustomerVO>();
				foreach (CustomerVO customer in endlessCustomer)
				{
					// Endless waves clone the VOs so each wave's customers carry their own state.
					customers.Add(customer.Clone());
				}
			}
			else
			{
				customers = m_freeCustomers;
			}

			foreach (CustomerVO customer in customers)
			{
				// Every VO becomes a Customer object right away, long before its appear time.
				m_currentWaveCustomers.Add(CreateCustomer(customer));
			}
		}

		/// <summary>
		/// お客クラス生成
		/// </summary>
		/// <param name="customer">顧客VO</param>
		/// <returns>お客クラス</returns>
		private Customer CreateCustomer(CustomerVO customer)
		{
			// お客プレハブ生成
			GameObject customerObj = CookingUtils.CreateCookingGameObject(customer.GetPrefabName(), "customer");
			if (customerObj == null)
			{
				// A missing prefab asserts and yields null instead of a Customer.
				DebugAssert(false, "could not create prefab " + customer.GetPrefabName());
				return null;
			}
			Customer customerController = customerObj.AddComponent<Customer>();

			// お客コールバック登録.
			customer.SetEndlessRate(m_endlessRate);
			// The rate goes on the VO before SetCustomer, and the manager's private relays are
			// installed so every Customer event passes through this class.
			customerController.SetCallbacks(OnTouchedMoney, OnDeliveryCompleted, OnDeliveried, OnStartDelivery, OnCantDelivery, OnStartBonusDelivery, OnFinishCustomer);
			customerController.SetEndless(m_isEndless);
			customerController.SetCustomer(customer);
			// The full body is built here, so later ChangeSprites calls on this customer rebuild
			// only the fourth part.
			customerController.ChangeSprites();
			SetParent(customerObj, GetGeneratePosition(customer));

			return customerController;
		}

		/// <summary>
		/// お客出現位置取得
		/// </summary>
		/// <param name="customer">お客情報</param>
		/// <returns>登場位置</returns>
		private Transform GetGeneratePosition(CustomerVO customer)
		{
			if (customer == null)
			{
				return null;
			}
			if (customer.GeneratePositionIsLeft())
			{
				return m_generatePosLeft;
			}
			return m_generatePosRight;
		}

		/// <summary>
		/// グループタイプ：最小値を返す。
		/// </summary>
		/// <returns>グループタイプ最小値</returns>
		private int GetMinGroupType()
		{
			// With an empty list this returns int.MaxValue, and GetMaxGroupType returns
			// int.MinValue.
			int result = int.MaxValue;
			foreach (CustomerVO customer in m_freeCustomers)
			{
				result = Mathf.Min(result, customer.GetGroupType());
			}
			return result;
		}

		/// <summary>
		/// グループタイプ：最大値を返す。
		/// </summary>
		/// <returns>グループタイプ最大値</returns>
		private int GetMaxGroupType()
		{
			int result = int.MinValue;
			foreach (CustomerVO customer in m_freeCustomers)
			{
				result = Mathf.Max(result, customer.GetGroupType());
			}
			return result;
		}

		/// <summary>
		/// 出現ポジションの取得
		/// </summary>
		/// <param name="customer">お客情報</param>
		/// <returns>出現ポジション</returns>
		private Vector3 GetGeneratePos(CustomerVO customer)
		{
			// Returns a world position, picking the side from the VO, and asserts when either
			// position is missing.
			if (m_generatePosLeft == null || m_generatePosRight == null)
			{
				DebugAssert(false, "not found customer generate position.");
				return Vector3.zero;
			}
			if (customer.GeneratePositionIsLeft())
			{
				return m_generatePosLeft.position;
			}
			return m_generatePosRight.position;
		}

		/// <summary>
		/// 消去位置の取得
		/// </summary>
		/// <param name="customer">お客情報</param>
		/// <returns>消去位置</returns>
		private Vector3 GetOutPos(CustomerVO customer)
		{
			// Picks the same side the customer was generated on.
			if (m_generatePosLeft == null || m_generatePosRight == null)
			{
				DebugAssert(false, "not found customer generate position.");
				return Vector3.zero;
			}
			if (customer.GeneratePositionIsLeft())
			{
				return m_generatePosLeft.position;
			}
			return m_generatePosRight.position;
		}

		/// <summary>
		/// 配達終了時に実行します。
		/// </summary>
		private void OnDeliveryCompleted(Customer customer)
		{
			SafePerform(m_deliveryCompleted, customer);
		}

		/// <summary>
		/// 商品配達通知
		/// </summary>
		/// <param name="commodity">商品情報</param>
		/// <param name="effectPos">演出の位置</param>
		private void OnDeliveried(CommodityVO commodity, Vector3 effectPos)
		{
			SafePerform(m_onDeliveried, commodity, effectPos);
		}

		/// <summary>
		/// 配達開始時に実行します。
		/// </summary>
		/// <param name="deliverySpace">配達スペース</param>
		private void OnStartDelivery(DeliverySpace deliverySpace)
		{
			SafePerform(m_startDelivery, deliverySpace);
		}

		/// <summary>
		/// 配達を行おうとしたが、可能な食べ物がないなら発動するイベント
		/// </summary>
		private void OnCantDelivery()
		{
			SafePerform(m_cantDelivery);
		}

		/// <summary>
		/// ボーナスオーダ発生時に実行するイベント
		/// </summary>
		private void OnStartBonusDelivery()
		{
			SafePerform(m_bonusOrder);
		}

		/// <summary>
		/// お金タッチ時に実行します。
		/// </summary>
		/// <param name="customer">お客</param>
		private void OnTouchedMoney(CustomerVO customer, Vector2 pos)
		{
			SafePerform(m_touchedMoney, customer, pos);
		}

		/// <summary>
		/// お客終了通知
		/// </summary>
		/// <param name="customer">終了したお客</param>
		private void OnFinishCustomer(Customer customer)
		{
			// Removing the customer from the active list is what lets WaitForFinish end; the whole
			// GameObject is then destroyed.
			m_activeCustomers.Remove(customer);

			Destroy(customer.gameObject);
		}

		/// <summary>
		/// 全てのお客の終了処理を強制的に実行します。
		/// </summary>
		public void ForceFinish()
		{
			// Setting the flag first stops Update and keeps OnFinish from firing. A copy is
			// iterated because a customer's ForceFinish can reach OnFinishCustomer, which removes
			// it from m_activeCustomers.
			m_isFinished = true;
			foreach (Customer customer in new List<Customer>(m_activeCustomers))
			{
				customer.ForceFinish();
			}
		}
	}
}
