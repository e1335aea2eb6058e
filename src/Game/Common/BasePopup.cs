/*
 * Builds popups from prefabs and closes them. Build takes a live instance from a static per-prefab
 * cache or loads the prefab. For modal popups it adds a backdrop one sorting order below and an
 * optional 0.1-second fade-in. Closing destroys the backdrop, re-enables touches unless told not
 * to, and runs the child close animations from BaseView. It then either destroys the popup and
 * calls the stored after-close callback, or runs the callback at once and parks the popup,
 * inactive, under the scene's cache parent. OnEnable blocks touches, so a close that passes
 * isEnabledTouch false leaves them blocked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using Game.Assets;
using Game.Scene;
using Core;
using Game.View.Common;

namespace Game.Common
{
	public class BasePopup : BaseUIView
	{
		protected enum Animation
		{
			SCALE,
			SLIDE
		}

		/// <summary>
		/// Build options. Modal adds the backdrop, animation enables the fade only for modal
		/// popups, and header picks the "Modal" backdrop prefab instead of "Modal_full".
		/// </summary>
		public struct Param
		{
			public bool isModal;
			public bool isAnimation;
			public bool isHeaderActive;

			public Param(bool modal, bool animation = true, bool header = false)
			{
				isModal = modal;
				isAnimation = animation;
				isHeaderActive = header;
			}
		}

		[SerializeField] protected UnityEvent m_androidBackButtonCallback;
		protected GameObject	m_modal;

		/// <summary>
		/// Shared by all popup types and keyed by prefab name; an entry whose object was destroyed
		/// compares equal to null and is reloaded.
		/// </summary>
		private static Dictionary<string, GameObject> s_caches = new Dictionary<string, GameObject>();
		private CanvasGroup 	m_canvasGroup;
		
		private bool			m_isOpenedWindow;
		private bool			m_isClosingWindow;
		protected bool			m_enabledCloseButton = true;
		[SerializeField] protected Animator	m_windowAnimation;
		private MyMonoBehaviour.Callback		m_callAfterClose;

		private void OnEnable()
		{
			TouchListener.DisabledTouches();
			RunSafePerformButton();
		}

		/// <summary>
		/// Replaces any earlier back action, so only the latest callback runs on OnBackButton.
		/// </summary>
		protected void SetBackButton(MyMonoBehaviour.Callback callback)
		{
			if (m_androidBackButtonCallback == null) {
				m_androidBackButtonCallback = new UnityEvent();
			}

			var action = new UnityAction(delegate() {
				callback.SafePerform ();
			});

			m_androidBackButtonCallback.RemoveAllListeners ();
			m_androidBackButtonCallback.AddListener (action);
		}

		public void OnBackButton()
		{
			if (m_androidBackButtonCallback != null) {
				m_androidBackButtonCallback.Invoke ();

			}
		}

		protected virtual void OnDestroy()
		{
			if (m_modal != null) {
				Destroy (m_modal);
			}
		}

		public static GameObject Build(string prefabName)
		{
			return Build(prefabName, new Param(true, true, false));
		}

		public static GameObject BuildNonModal(string prefabName, bool isAnimation = true, bool isHeaderActive = false)
		{
			return Build(prefabName, new Param(false, isAnimation, isHeaderActive));
		}

		public static GameObject Build(string prefabName, Param param)
		{
			SmartBeatManager.getInstance.setPrefab (prefabName);

			GameObject go;
		
			// A cache hit needs both the entry and a still-living object. The reused object is
			// moved off the cache layer and reactivated, which runs OnEnable again.
			if (!s_caches.TryGetValue(prefabName, out go) || go == null) {
				go = AssetBundlesStorehouse.GetInstance.GetGameObject (prefabName, null, true);
			}
			else {
				go.layer = LayerIndex.DEFAULT_LAYER;
				go.SetActive(true);
			}

			if (go == null) {
				return null;
			}

			// Non-modal popups get neither the backdrop nor the fade, whatever the animation flag
			// says.
			if (param.isModal) {
				var basePopup = go.GetComponent<BasePopup>();
				if(basePopup != null)
				{
					basePopup.CreateModal(param.isHeaderActive);
					if(param.isAnimation)	basePopup.PlayAnimation();
					go.transform.SetParent(basePopup.transform);
				}
			}
			return go;
		}

		protected static GameObject Cache(string prefabName)
		{
			// Builds without backdrop or fade, then hides the object on the cache layer and
			// sorting layer under the scene's cache parent, so the next Build for the same prefab
			// reuses it.
			var go = Build(prefabName, new Param(false, false, false));

			if (go == null) {
				return null;
			}

			go.transform.SetParent(BaseScene.GetRunningScene().GetCacheParent());

			UnityUtils.ChangeSortingLayers(go, "Cache");
			go.layer = LayerIndex.CACHE_LAYER;

			s_caches[prefabName] = go;

			return go;
		}

		protected override void StartAnimations()
		{
			base.StartAnimations();
		}

		private void PlayAnimation()
		{
			// The fade needs a Canvas on the popup; without one the popup appears at full opacity.
			if (this.gameObject.GetComponent<Canvas> () != null) {
				if (m_canvasGroup == null) {
					m_canvasGroup = GetComponent<CanvasGroup> ();
				}
				if (m_canvasGroup == null) {
					m_canvasGroup = gameObject.AddComponent<CanvasGroup> ();
				}

				if (m_canvasGroup != null) {
					m_canvasGroup.alpha = 0f;
				}
			} else {
				return;
			}

			// iTween calls SetValue by name on each update, moving alpha from 0 to 1 over 0.1
			// seconds.
			iTween.ValueTo (gameObject, iTween.Hash ("from", 0f, "to", 1f, "time", 0.1f, "onupdate", "SetValue"));
		}

		private void SetValue(float alpha)
		{
			if (m_canvasGroup != null) {
				m_canvasGroup.alpha = alpha;
			}
		}

		private void CreateModal(bool isHeaderActive)
		{
			if(isHeaderActive)	m_modal = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Common/UI_common/Modal");
			else				m_modal = AssetBundlesStorehouse.GetInstance.GetGameObject("Prefab/Common/UI_common/Modal_full");
			
			// If the backdrop prefab or the running scene is missing, the popup closes itself at
			// once.
			if(m_modal == null)
			{
				Close ();
				return;
			}
			var runningScene = BaseScene.GetRunningScene ();
			
			if (runningScene == null) {
				Close ();
				return;
			}

			BaseScene.SetPopupRunningScene(m_modal);
			// Example: a popup at order 10 gets its backdrop at 9, so the backdrop draws just
			// behind it.
			m_modal.ChangeOrderInLayer(this.gameObject.GetOrderInLayer() - 1);
		}

		protected void PlayAnimation(Animation anim)
		{
			switch (anim) {
			case Animation.SCALE:
				ScaleAnimation();
				break;
				
			case Animation.SLIDE:
				break;
			}
		}
		
		private void ScaleAnimation()
		{
		}

		public virtual void Close(bool isEnabledTouch = true, bool destroyCache = true)
		{
			Close ((MyMonoBehaviour.Callback)null, isEnabledTouch, destroyCache);
		}

		protected virtual void Close(MyMonoBehaviour.Callback callback, bool isEnabledTouch = true, bool destroyCache = true)
		{
			if (m_modal != null) {
				Destroy(m_modal);
			}
			
			if (isEnabledTouch) {
				TouchListener.EnabledTouches();
			}

			// Kept for Dispose, which runs it after the close animations when the popup is
			// destroyed.
			m_callAfterClose = callback;

			MyMonoBehaviour.Callback dispose = Dispose;

			CloseAnimations ( delegate() {
				if(destroyCache && dispose != null) {
					dispose();
				} else {
					if(callback != null) {
						callback.SafePerform();
					}

					// Cached path: the callback runs first, then the popup is hidden on the cache
					// layer, matching what Build expects when it reuses the object.
					base.gameObject.transform.SetParent(BaseScene.GetRunningScene().GetCacheParent());
					base.gameObject.layer = LayerIndex.CACHE_LAYER;
					base.gameObject.SetActive(false);
				}
			});
		}

		protected virtual void Close(string handle, bool isEnabledTouch = true, bool destroyCache = true)
		{
			Close(GetListener(handle), isEnabledTouch, destroyCache);
		}

		private void Dispose()
		{
			var callback = m_callAfterClose;

			if (base.gameObject != null) {
				Destroy (base.gameObject);
			}
			
			if (callback != null) {
				callback ();
			}
		}

		protected void CallListener(Dictionary<string, MyMonoBehaviour.Callback> listeners, string key)
		{
			if (listeners == null) {
				return;
			}
			MyMonoBehaviour.Callback callback = null;
			if (listeners.TryGetValue (key, out callback)) {
				callback.SafePerform ();
			}
		}

		protected void PlayOpenAnimation()
		{
			var animator = GetWindowAnimation();
			SetEnable (animator, true);
		}

		protected void PauseOpenAnimation()
		{
			var animator = GetWindowAnimation ();

			if (animator == null) {
				return;
			}

			animator.Stop ();
			SetEnable (animator, false);
			m_isOpenedWindow = true;
		}

		protected void StartCloseAnimation()
		{
			// Without a window Animator, closing happens at once; otherwise the animator is
			// enabled again and the closing flag is set.
			if (GetWindowAnimation () == null) {
				FinishedCloseAnimation();
				return;
			}
			
			PlayOpenAnimation ();
			m_isClosingWindow = true;
		}

		protected bool IsOpenedWindow()
		{
			return m_isOpenedWindow;
		}

		protected bool IsClosingWindow()
		{
			return m_isClosingWindow;
		}

		protected Animator GetWindowAnimation()
		{
			return m_windowAnimation;
		}

		protected virtual void FinishedOpenAnimation()
		{
			PauseOpenAnimation ();
		}

		protected virtual void FinishedCloseAnimation()
		{
			Close ();
		}

		/// <summary>
		/// The first call clears the flag and runs the handler; later calls do nothing until
		/// ReEnabledCloseButton.
		/// </summary>
		protected void CallOneTimeOnlyClickable(string handler)
		{
			if (!m_enabledCloseButton) {
				return;
			}
			m_enabledCloseButton = false;
			
			Call(handler);
		}

		protected void ReEnabledCloseButton()
		{
			m_enabledCloseButton = true;
		}
	}
}
