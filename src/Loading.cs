/*
 * Loading screen that registers itself as the current instance on Awake, cycles tips supplied
 * through delegates, and fades its canvas group. The static fields hold the most recently awakened
 * instance until Dispose clears them and destroys the object. StartTips runs a coroutine that asks
 * onStart for a list, shows each tip for m_tipsChangeTime seconds, calls onEnd, then asks again; a
 * null or empty list ends the loop.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using Game.Common;
using Game.VO;
using UnityEngine;

public class Loading : MyMonoBehaviour
{
	public delegate List<TipsMasterVO> TipsStart();

	public delegate void TipsDisplayed(TipsMasterVO vo);

	public delegate void TipsEnd();

	[SerializeField]
	private CanvasGroup m_canvasGroup;

	[SerializeField]
	private LocalizeText m_tips;

	[SerializeField]
	private float m_tipsChangeTime = 5f;

	[SerializeField]
	private GameObject m_tipeParent;

	private static GameObject s_currentGameObject = null;

	private static Loading s_currentSource;

	private GameObject m_loadingAnimation;

	private void Awake()
	{
		SetActive(m_tipeParent, false);
		// A later instance overwrites these fields, so GetCurrent and GetCurrentSource return the
		// newest one.
		s_currentGameObject = base.gameObject;
		s_currentSource = this;
		Camera camera = Camera.main;
		if (camera != null) {
			Vector3 position = camera.transform.position;
			foreach (Transform item in base.transform) {
				Vector3 localPosition = item.localPosition;
				localPosition.y += position.y;
				item.localPosition = localPosition;
			}
		}
	}

	public static GameObject GetCurrent()
	{
		return s_currentGameObject;
	}

	public static Loading GetCurrentSource()
	{
		return s_currentSource;
	}

	public void StartTips(TipsStart onStart, TipsDisplayed onDisplayed, TipsEnd onEnd)
	{
		// If any delegate is missing, tips never start and the tips parent stays hidden.
		if (onStart == null || onDisplayed == null || onEnd == null) {
			return;
		}
		SetActive(m_tipeParent, true);
		StartCoroutine(DisplayTips(onStart, onDisplayed, onEnd));
	}

	public void SetTipsText(TipsMasterVO vo)
	{
		SetText(m_tips, vo.GetDescription());
	}

	public void SetTipsActive(bool flag)
	{
		SetActive(m_tipeParent, flag);
		SetActive(m_tips, flag);
	}

	private IEnumerator DisplayTips(TipsStart onStart, TipsDisplayed onDisplayed, TipsEnd onEnd)
	{
		while (true) {
			// The list is fetched again on each pass, so onStart can supply different tips each
			// cycle.
			List<TipsMasterVO> list = onStart();
			if (list == null || list.Count == 0) {
				yield break;
			}
			for (int i = 0; i < list.Count; i++) {
				TipsMasterVO vo = list[i];
				SetTipsText(vo);
				onDisplayed(vo);
				yield return new WaitForSeconds(m_tipsChangeTime);
			}
			onEnd();
		}
	}

	public void Dispose()
	{
		// The static references are cleared first, so GetCurrent returns null once this instance
		// is disposed.
		s_currentSource = null;
		s_currentGameObject = null;
		if (m_loadingAnimation != null) {
			Object.Destroy(m_loadingAnimation);
		}
		Object.Destroy(base.gameObject);
	}

	public void CloseAnimation(Callback callback)
	{
		// Starts transparent and fades up to opaque, calling back when the fade ends.
		m_canvasGroup.alpha = 0f;
		StartCoroutine(AlphaAnimation(true, callback));
	}

	public void OpenAnimation(Callback callback)
	{
		m_canvasGroup.alpha = 1f;
		StartCoroutine(AlphaAnimation(false, callback));
	}

	private IEnumerator AlphaAnimation(bool isIn, Callback finished)
	{
		float alpha = m_canvasGroup.alpha;
		float time = 0f;
		while (true) {
			// Time runs at double speed, so a fade lasts about half a second. With isIn true,
			// alpha = |0 - time| rises from 0 to 1; with isIn false, |1 - time| falls from 1 to 0.
			time += Time.deltaTime * 2f;
			alpha = Mathf.Abs((isIn ? 0 : 1) - time);
			m_canvasGroup.alpha = alpha;
			if (time >= 1f) {
				break;
			}
			yield return null;
		}
		SafePerform(finished);
	}
}
