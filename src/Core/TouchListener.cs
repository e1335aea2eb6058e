using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Core {
	/// <summary>
	/// Touch listener.
	/// </summary>
	public class TouchListener : MonoBehaviour {
		/// <summary>
		/// インスタンス保持用リスト
		/// </summary>
		private static List<TouchListener> s_listeners = new List<TouchListener>();
		/// <summary>
		/// タッチチェック中フラグ
		/// </summary>
		private bool m_isTouchActive;
		/// <summary>
		/// コールバック
		/// </summary>
		private System.Action<Vector2> m_began;
		/// <summary>
		/// コールバック
		/// </summary>
		private System.Action<Vector2> m_moved;
		/// <summary>
		/// コールバック
		/// </summary>
		private System.Action<Vector2> m_ended;
		/// <summary>
		/// コールバック
		/// </summary>
		private System.Action<Vector2> m_canceled;
		/// <summary>
		/// Touch開始地点の保持
		/// </summary>
		private Vector2 m_touchBeginPos = Vector2.zero;
		/// <summary>
		/// 座標渡し
		/// 座標系をScreen座標系か世界座標系かを制御できる
		/// </summary>
		private bool m_isUseWorldPoint;
		/// <summary>
		/// 強制フラグ
		/// </summary>
		private bool m_isForce;
		/// <summary>
		/// キャンセル時に一つも動かず終了した場合にother移動に誤爆させないための座標保持
		/// </summary>
		private Vector2 m_preTouchPos = Vector2.zero;

		// TouchListenerのオブジェクトクリック制御
		private bool m_enabled = true;
		private bool m_appilicationPause;
		// 再処理回数
		private int m_reprocessingCounter;

		/// <summary>
		/// ビルド(Object生成)
		/// </summary>
		public static TouchListener Build(string name = "TouchListener") {
			GameObject obj = new GameObject(name);
			if( obj == null ) {
				return null;
			}
			TouchListener ret = obj.AddComponent<TouchListener>();
			if( !s_listeners.Contains(ret) ) {
				s_listeners.Add(ret);
			}
			return ret;
		}

		/// <summary>
		/// リリース(Object削除)
		/// </summary>
		public void Dispose()
		{
			UnityEngine.Object.Destroy(gameObject);
		}

		protected TouchListener(){}
		protected void OnEnable(){
			if( !s_listeners.Contains(this) ) {
				s_listeners.Add(this);
			}
		}
		protected void OnDisable(){
			// Removal happens on disable, and the listener is added again when it is re-enabled.
			s_listeners.Remove(this);
		}

		/// <summary>
		/// タップ座標をWorld座標系で行う
		/// </summary>
		public void UseWorldPoint(){
			m_isUseWorldPoint = true;
		}
		/// <summary>
		/// タップ座標をスクリーン座標系で行う
		/// </summary>
		public void UseScreenPoint(){
			m_isUseWorldPoint = false;
		}
		/// <summary>
		/// Touch開始時のコールバック登録
		/// </summary>
		public System.Action<Vector2> SetTouchBegan{
			set{ m_began = value; }
		}
		/// <summary>
		/// Touch中のコールバック登録
		/// </summary>
		public System.Action<Vector2> SetTouchMoved{
			set{ m_moved = value; }
		}
		/// <summary>
		/// Touch終了時のコールバック登録
		/// </summary>
		public System.Action<Vector2> SetTouchEnded{
			set{ m_ended = value; }
		}
		/// <summary>
		/// Touchキャンセル時のコールバック登録
		/// </summary>
		public System.Action<Vector2> SetTouchCanceled{
			set{ m_canceled = value; }
		}
		/// <summary>
		/// すべてのTouchイベント受付可能
		/// </summary>
		public void IsForce(){
			m_isForce = true;
		}

		/// <summary>
		/// 一時停止時にすべての操作をキャンセル
		/// </summary>
		/// <param name="pauseStatus">Pause status.</param>
		private void OnApplicationPause(bool pauseStatus)
		{
			m_appilicationPause = pauseStatus;
			if (!m_appilicationPause) {
				m_reprocessingCounter = 0;
			}
		}

		/// <summary>
		/// Update内で毎回タッチチェック
		/// </summary>
		private void Update()
		{
			// While paused the counter is held at 0, so the 10-frame wait always starts counting
			// after the resume.
			if (m_appilicationPause) {
				m_reprocessingCounter = 0;
				return;
			}
			// 一時停止から復帰した場合10フレーム分の処理を休止
			// 10フレーム休止しないとタッチの処理と判断されてしまう
			if( m_reprocessingCounter < 10 ) {
				m_reprocessingCounter ++;
				return;
			}
			TouchProcess ();
		}
		private void TouchProcess()
		{
			// Being disabled clears the active touch without calling the ended or canceled
			// callback.
			if( !m_enabled ) {
				InitTouchStatus();
				return;
			}
			// タップは複数受け付けない
			foreach(Touch t in Input.touches)
			{
				// Touch開始
				if(!m_isTouchActive)TouchBegin(t.position);
				// Touch中
				else InTouch(t.position);
				// Only the first touch is read. If that finger lifts while another stays down,
				// tracking carries on with the other finger's position.
				break;
			}
			// Touch終了処理
			if(m_isTouchActive && Input.touches.Length == 0 )TouchEnd();
		}

		/// <summary>
		/// タッチ開始時の呼び出し処理
		/// </summary>
		/// <param name="touchPos">Touch position.</param>
		private void TouchBegin(Vector2 touchPos){
			// タッチ中ステータスをONにする
			m_isTouchActive = true;
			// The start and last positions are stored whether or not a began callback is set.
			m_touchBeginPos = GetTouchPosToWorldPoint(touchPos);
			m_preTouchPos = m_touchBeginPos;
			if(m_began != null)
			{
				// 座標通知
				m_began(m_touchBeginPos);
			}
		}
		/// <summary>
		/// タッチ中の呼び出し処理
		/// </summary>
		/// <param name="touchPos">Touch position.</param>
		private void InTouch(Vector2 touchPos){
			Vector2 pos = GetTouchPosToWorldPoint (touchPos);
			// The moved callback fires only when the position changed since the last frame, but
			// the stored position is updated either way.
			if (pos != m_preTouchPos) {
				TouchMove (pos);
			}
			m_preTouchPos = pos;
		}
		/// <summary>
		/// タッチ時生存中でフレーム移動があった場合の呼び出し処理
		/// </summary>
		/// <param name="touchPos">Touch position.</param>
		private void TouchMove(Vector2 touchPos){
			if(m_moved != null){
				m_moved(touchPos);
			}
		}
		/// <summary>
		/// タッチ終了時の処理
		/// </summary>
		private void TouchEnd(){
			InitTouchStatus ();
			if(m_ended != null){
				// The end is noticed one frame after all fingers lift, so this reports the last
				// position seen while touching.
				m_ended(m_preTouchPos);
			}
		}

		/// <summary>
		/// 強制的にタッチを終了させる
		/// </summary>
		public void ForceTouchEnd(){
			if (m_ended != null) {
				// This reports Vector2.zero and clears the active touch state.
				m_ended (Vector2.zero);
			}
			InitTouchStatus();
		}

		/// <summary>
		/// Touchイベント終了のイニシャライズ処理
		/// </summary>
		private void InitTouchStatus(){
			m_isTouchActive = false;
		}
		/// <summary>
		/// Touch時の2D座標→3D座標の変換
		/// </summary>
		/// <returns>The touch position to world point.</returns>
		/// <param name="touchPos">Touch position.</param>
		private Vector2 GetTouchPosToWorldPoint(Vector2 touchPos){
			Vector2 ret = touchPos;
			// 3D座標系変換
			if(m_isUseWorldPoint)
			{
				ret = (Vector2)Camera.main.ScreenToWorldPoint((Vector3)touchPos);
			}
			return ret;
		}

		/// <summary>
		/// Touch処理をキャンセルする
		/// </summary>
		public void Cancel(){
			// This disables every registered listener, not just this one, and they stay disabled
			// until re-enabled.
			DisabledTouches();
			if(m_isTouchActive && m_canceled != null)
			{
				m_canceled(Vector2.zero);
			}
			InitTouchStatus();
		}

		#region Touch制限メソッド
		/// <summary>
		/// 指定時間すべてのTouchを無効にする
		/// </summary>
		/// <param name="delay">Delay.</param>
		public static IEnumerator DisabledTouches(float delay){
			// A zero or negative delay disables nothing. The re-enable at the end applies to all
			// listeners, including ones disabled elsewhere.
			if(delay <= 0.0f)yield break;
			DisabledTouches();
			yield return new WaitForSeconds(delay);
			EnabledTouches();
		}

		public static void DisabledTouches(){
			foreach(var listener in s_listeners) {
				if( listener != null ) {
					listener.DisabledTouch();
				}
			}
		}

		public static void EnabledTouches(){
			foreach(var listener in s_listeners) {
				if( listener != null ) {
					listener.EnabledTouch();
				}
			}
		}

		public void DisabledTouch() {
			// Once IsForce has been called, nothing in this class turns it off.
			if( m_isForce )return;
			m_enabled = false;
		}

		public void EnabledTouch() {
			m_enabled = true;
		}
		#endregion

		/// <summary>
		/// タッチ座標の取得
		/// </summary>
		/// <returns>The touch position.</returns>
		public Vector2 GetTouchPosition(){
			return m_preTouchPos;
		}
	}
}
