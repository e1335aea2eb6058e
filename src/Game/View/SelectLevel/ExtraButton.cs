/*
 * Select-level button that appears 0.1 seconds after Start unless its open effect has already
 * begun, and forwards taps to the m_onSelected callback.
 */
using Core;
using Game.Common;
using UnityEngine;

namespace Game.View.SelectLevel
{
public class ExtraButton : MyMonoBehaviour
{
	// オープン演出
	[SerializeField] private Animator m_openEffect = null;
	// ボタン画像
	[SerializeField] private UnityEngine.UI.Image m_buttonImage = null;

	private Callback m_onSelected;
	// オープン中かどうか
	private bool m_isOpening; 

	private void Start()
	{
		DelayAndRun(0.1f, ShowButton);
	}

	/// <summary>
	/// ボタンを表示
	/// </summary>
	private void ShowButton()
	{
		// Once OpenAnimation has run, the delayed show leaves the button image as it is.
		if (m_isOpening)
			return;
		m_buttonImage.enabled = true;
	}

	public void SetOnSelected(Callback v)
	{
		m_onSelected = v;
	}

	/// <summary>
	/// オープン演出開始
	/// </summary>
	public void OpenAnimation()
	{
		m_openEffect.enabled = true;
		m_isOpening = true;
	}
	
	/// <summary>
	/// タッチ
	/// </summary>
	public void OnTouch()
	{
		PlaySe(SoundManager.Se.Tap);
		SafePerform(m_onSelected);
	}
}
}
