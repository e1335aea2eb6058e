/*
 * A recycled vertical list that keeps m_viewCount (six) item copies and rebinds them to data rows
 * as the container scrolls. SetItemRenderer sizes the container and SetItems binds the data. Start
 * launches Run, which calls CreatePanels every frame. The first pass creates and binds the copies.
 * Later passes derive the start row from the container's y position, take out copies whose row
 * left the window, and move them to the rows newly uncovered. Copies are keyed by row index in
 * m_itemList, m_change writes a data row into a copy, and rows past the data are hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.View.Common
{
	public class DisabledNotReflectedList : Game.Common.MyMonoBehaviour
	{

		#region Inspector

		//アイテムを格納するコンテナ
		[SerializeField]
		private GameObject m_contentsParent;
		//コンテナのRectTransform
		private RectTransform m_containerTransform;
		//CanvasRect
		[SerializeField]
		private RectTransform m_rectTransform;

		#endregion

		#region Variable

		//描写するアイテム
		private GameObject m_itemRenderer;
		//アイテムのRectTransform
		private RectTransform m_itemRendererTransform;

		//生成したアイテム
		private Dictionary<int, GameObject> m_itemList = new Dictionary<int, GameObject> ();
		//アイテムのデータ
		private List<object> m_items = new List<object> ();
		//アイテムの中身を書き換えるメソッド
		private Action<object, GameObject> m_change;
		//現在の先頭
		private int m_currentIndex = -1;
		//生成するアイテム数
		private int m_viewCount;
		//表示されていないアイテム
		private List<GameObject> m_freeItems = null;

		#endregion

		#region Function

		//初期化
		private void Start ()
		{
			// Without the canvas rect or content parent, Run is never started, so no per-frame
			// scroll updates happen.
			if (m_rectTransform == null || m_contentsParent == null) {
				return;
			}
			if (m_containerTransform == null) {
				m_containerTransform = m_contentsParent.GetComponent<RectTransform> ();
			}
			StartCoroutine (Run ());
		}

		//アイテムのプレハブを設定
		public void SetItemRenderer (GameObject value)
		{
			m_itemRenderer = value;
			//生成するアイテム数は6
			m_viewCount = 6;
			// Sizing the container also starts CreatePanels, which creates the copies the first
			// time it runs.
			UpdateContainerSize ();
		}

		//データを設定したら呼んで欲しいメソット
		public void SetChange (Action<object, GameObject> value)
		{
			m_change = value;
		}

		//アイテムを設定
		public void SetItems (List<object> values)
		{
			// Rebinds only copies that already exist: each copy keyed past the new data is hidden.
			// The container height is not recomputed here, unlike in the array overload.
			m_items = values;
			foreach (var kvp in m_itemList) {
				if (kvp.Key >= m_items.Count) {
					kvp.Value.SetActive (false);
				} else if (m_change != null) {
					kvp.Value.SetActive (true);
					m_change.Invoke (m_items [kvp.Key], kvp.Value);
				}
			}
		}

		//配列でアイテムを設定
		public void SetItems (object[] values)
		{
			// Copies the array into a new list, then resizes the container, which also runs
			// CreatePanels.
			SetItems (new List<object> (values));
			UpdateContainerSize ();
		}

		//表示用コンテナのサイズを調整
		private void UpdateContainerSize ()
		{
			if (m_itemRenderer == null) {
				return;
			}
			if (m_itemRendererTransform == null) {
				m_itemRendererTransform = m_itemRenderer.GetComponent<RectTransform> ();
			}
			if (m_containerTransform == null) {
				m_containerTransform = m_contentsParent.GetComponent<RectTransform> ();
			}
			if (m_itemRendererTransform == null || m_containerTransform == null) {
				return;
			}
			//アイテム一つの高さ * アイテムの数 - Canvasの大きさでコンテナのサイズを調整
			//用は下までスクロールして欲しい為
			var containerHeight = m_itemRendererTransform.sizeDelta.y * m_items.Count - m_rectTransform.sizeDelta.y;
			//コンテナの設定
			m_containerTransform.sizeDelta = new Vector2 (m_containerTransform.sizeDelta.x, containerHeight);
			// Example: with items 80 high, 20 rows and a canvas 600 high, the container is 80 * 20
			// - 600 = 1000 high, the distance it can scroll.
			StartCoroutine (CreatePanels ());
		}

		//アイテムの生成
		private IEnumerator CreatePanels ()
		{
			if (m_itemRenderer == null) {
				yield break;
			}
			// The first call creates, positions and binds the copies; later calls move them.
			if (m_itemList.Count == 0) {
				InitPanels ();
				yield break;
			}
			// Waits for UpdatePanels, which may spread its moves over several frames.
			yield return StartCoroutine (UpdatePanels ());
		}

		//初めのアイテムを生成
		private void InitPanels ()
		{
			//もし設定されてなかったら
			if (m_itemRendererTransform == null) {
				m_itemRendererTransform = m_itemRenderer.GetComponent<RectTransform> ();
			}
			if (m_containerTransform == null) {
				m_containerTransform = m_contentsParent.GetComponent<RectTransform> ();
			}
			if (m_itemRendererTransform == null || m_containerTransform == null) {
				return;
			}
			var height = m_itemRendererTransform.sizeDelta.y;
			// Copies are placed at y = -h/2 - h*i, so with h = 80, rows 0 and 1 sit at -40 and
			// -120.
			for (var i = 0; i < m_viewCount; ++i) {
				// The copies are parented to the container and placed at their slot here.
				var copy = Instantiate (m_itemRenderer, Vector3.zero, Quaternion.identity) as GameObject;
				copy.transform.SetParent (m_contentsParent.transform, false);
				copy.transform.localPosition = new Vector3 (0f, -height * 0.5f - height * i, 0f);
				// Each copy starts hidden and is shown only when its data row exists and m_change
				// is set, so with no binder every copy stays hidden.
				copy.SetActive (false);
				if (i < m_items.Count && m_change != null) {
					copy.SetActive (true);
					m_change.Invoke (m_items [i], copy);
				}
				//格納
				m_itemList.Add (i, copy);
			}
		}

		//スクロールの位置によって必要なアイテムを生成
		private IEnumerator UpdatePanels ()
		{
			//もし設定されてなかったら
			if (m_itemRendererTransform == null) {
				m_itemRendererTransform = m_itemRenderer.GetComponent<RectTransform> ();
			}
			if (m_containerTransform == null) {
				m_containerTransform = m_contentsParent.GetComponent<RectTransform> ();
			}
			if (m_itemRendererTransform == null || m_containerTransform == null) {
				yield break;
			}
			//他のオブジェクトと一致させる
			var height = m_itemRendererTransform.sizeDelta.y;
			//現在のスタート位置(＋1,-2はケアとして)
			var startIndex = GetStartIndex ();
			//下でだった戻るサイズを行わないように
			if (m_currentIndex == startIndex) {
				// An unchanged start row means the copies are already in place. Because
				// m_currentIndex starts at -1, the first pass never stops here.
				yield break;
			}
			//今回欲しい下位置にあるアイテムリストを抽出
			m_freeItems = GetRemoveItems (startIndex);

			//要素位置を格納
			m_currentIndex = startIndex;
			//上で抽出したリストを表示するデータに入れて、位置を更新する
			for (var i = startIndex; i < m_viewCount + startIndex; ++i) {
				//もし余分なオブジェクトがなくなったら、処理を終了
				if (m_freeItems.Count <= 0) {
					// Stops once the freed copies run out.
					yield break;
				}
				GameObject item;
				//もし現在移動先でも生成しているリストなら、何もしないで次へ
				if (m_itemList.TryGetValue (i, out item)) {
					// Rows that kept their copy are skipped, so only rows newly inside the window
					// take a freed copy.
					continue;
				}
				//余分なオブジェクトリストを先頭から格納して、表示リストからは削除
				item = m_freeItems [0];
				m_freeItems.RemoveAt (0);
				//位置の設定
				item.transform.localPosition = new Vector3 (0f, -height * 0.5f - height * i, 0f);
				//表示リスト格納
				m_itemList.Add (i, item);
				// A freed copy is placed and keyed before this check, so rows past the data still
				// hold a hidden copy.
				if (i >= m_items.Count) {
					//表示するものが無かったら、非表示にする
					item.SetActive (false);
					continue;
				}
				// After a row is bound the loop yields, so one row is rebound per frame; hidden
				// rows past the data do not wait.
				if (m_change != null) {
					//Activeを戻して忘れてはいけない
					item.SetActive (true);
					m_change.Invoke (m_items [i], item);
				}
				//一つづつ生成
				yield return null;
			}
		}

		//現在のスクロールの位置から表示開始位置を取得
		private int GetStartIndex ()
		{
			//1つ分のアイテムの高さを10として考える
			var itemsHeight = m_itemRendererTransform.sizeDelta.y;
			//コンテナの位置(スクロールに合わせて移動する箇所)
			float contenaPos = m_containerTransform.localPosition.y;
			//表示範囲に必要なアイテム数を計算
			var index = (int)(contenaPos / itemsHeight) - 2;
			//AnchoredPositionYの上限、下限を設定
			index = ClampIndex (index);
			// Example: item height 80 and container y 400 give 400 / 80 - 2 = 3, starting the
			// window two rows before the top one. With 20 items and six copies, ClampIndex caps
			// the start at 20 - 4 = 16.
			return index;
		}

		//指定したindexを先頭にして見る
		public void SetStartIndex (int index)
		{
			//もし設定されてなかったら
			if (m_itemRendererTransform == null) {
				// These transforms are cached first by UpdateContainerSize or InitPanels, so
				// calling this earlier does nothing.
				return;
			}
			if (m_containerTransform == null) {
				return;
			}
			//1つ分のアイテムの高さを10として考える
			var itemsHeight = m_itemRendererTransform.sizeDelta.y;
			//AnchoredPositionYの上限、下限を設定
			var setIndex = ClampIndex (index);

			//先頭に来るようにコンテナを移動
			m_containerTransform.anchoredPosition = new Vector2 (m_containerTransform.anchoredPosition.x, itemsHeight * setIndex);

			//現在表示しているアイテムを取得
			var items = GetItems ();
			//Keyを設定しなおす
			m_itemList.Clear ();

			// Needs at least m_viewCount copies from GetItems, so InitPanels must have run. Every
			// copy is re-keyed to rows setIndex onward, matching the container moved up by
			// itemsHeight * setIndex.
			for (var i = 0; i < m_viewCount; i++) {
				var item = items [i];
				var key = (setIndex + i);
				item.transform.SetParent (m_contentsParent.transform);
				item.transform.localPosition = new Vector3 (0f, -itemsHeight * 0.5f - itemsHeight * key, 0f);
				m_itemList.Add (key, item);

				if (key >= m_items.Count) {
					//表示するものが無かったら、非表示にする
					item.SetActive (false);
				} else if (m_change != null) {
					//Activeを戻して忘れてはいけない
					item.SetActive (true);
					m_change.Invoke (m_items [key], item);
				}
			}
		}
		#endregion

		#region Helper

		//indexをpanelの範囲内に調整
		private int ClampIndex (int index)
		{
			//今表示する位置は0以上
			//表示するアイテム数は路地用数値の-2
			//-2は余裕を持たせるため
			return Mathf.Clamp (index, 0, Mathf.Max (0, m_items.Count - (m_viewCount - 2)));
		}

		//移動するのに不必要な表示アイテムを抽出する
		private List<GameObject> GetRemoveItems (int index)
		{
			//削除するアイテム格納するリスト
			var removeKeyList = new Dictionary<int, GameObject> ();
			//削除するKeyを格納するリスト
			var removeItems = new List<GameObject> ();
			// Collects copies outside the window [index, index + m_viewCount); e.g. index 3 frees
			// keys 0 to 2 and keys 9 onward.
			foreach (var kvp in m_itemList) {
				//下の場合
				if (index > kvp.Key) {
					removeKeyList.Add (kvp.Key, kvp.Value);
					continue;
				}

				//上の場合
				if (index + m_viewCount <= kvp.Key) {
					removeKeyList.Add (kvp.Key, kvp.Value);
					continue;
				}
			}
			// Removal is done in a second pass because a Dictionary cannot be modified while it is
			// being enumerated.
			foreach (var kvp in removeKeyList) {
				m_itemList.Remove (kvp.Key);
				removeItems.Add (kvp.Value);
			}
			return removeItems;
		}

		//現在表示しているアイテムを返す
		private List<GameObject> GetItems ()
		{
			List<GameObject> retList = new List<GameObject> ();
			foreach (var kvp in m_itemList) {
				retList.Add (kvp.Value);
			}
			// Includes and empties the free list, so SetStartIndex also reuses copies that
			// UpdatePanels took out of m_itemList without placing them.
			if (m_freeItems != null) {
				retList.AddRange (m_freeItems);
				m_freeItems.Clear ();
			}
			return retList;
		}

		//常にチェックで不必要なアイテムを削除したりする
		private IEnumerator Run ()
		{
			// Polls every frame for the component's lifetime; CreatePanels returns at once until a
			// renderer is set.
			while (true) {
				yield return StartCoroutine (CreatePanels ());
				yield return null;
			}
		}

		#endregion
	}
}
