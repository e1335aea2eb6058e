/*
 * Plays the loading screen's open and close transitions and calls the callback after a fixed
 * delay, or at once when the animated object is unset. Closing moves m_moveObject to (0, -200, 0)
 * over half a second. Opening shrinks m_mask's size from 2500 down to zero.
 */
using Game.Common;
using Game.Lib;
using UnityEngine;
using System.Collections;

public class CookingLoading : MyMonoBehaviour
{
	#region Inspector
	[SerializeField]
	private GameObject m_moveObject;
	[SerializeField]
	private RectTransform m_mask;
	#endregion

	public void CloseAnimation (Callback callback)
	{
		if (m_moveObject == null) {
			SafePerform (callback);
			return;
		}
		m_moveObject.MoveToWithLinear (0.5f, new Vector3 (0, -200, 0));
		DelayAndRun (0.5f, callback);
	}

	public void OpenAnimation (Callback callback)
	{
		if (m_mask == null) {
			SafePerform (callback);
			return;
		}
		StartCoroutine (ChangeMaskSize ());
		DelayAndRun (1.2f, callback);
	}

	//マスクが徐々に広がるアニメーション
	private IEnumerator ChangeMaskSize ()
	{
		var size = 2500f;
		var sizeDelta = Vector2.zero;
		while (true) {
			// At 2500 units per second the mask reaches zero in about one second, inside the 1.2 s
			// delay before the callback.
			size -= 2500 * Time.deltaTime;
			if (size <= 0) {
				m_mask.sizeDelta = Vector2.zero;
				break;
			}
			sizeDelta.x = sizeDelta.y = size;
			m_mask.sizeDelta = sizeDelta;
			yield return null;
		}
	}

}
