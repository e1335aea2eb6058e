/*
 * Gives views a registry of named callbacks and a close sequence for child animations. Handlers
 * are looked up by string handle through Call and GetListener. SetListeners swaps in a caller's
 * dictionary and then calls OnSetListeners, where subclasses bind their buttons. StartAnimations
 * records every PartsAnimator child. CloseAnimations later plays their finish animations and fires
 * its callback once all of them have reported back.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Game.View.Common;

namespace Game.Common
{
	public class BaseView : MyMonoBehaviour
	{
		private int										m_closeAnimationCounter;
		private MyMonoBehaviour.Callback						m_callback;
		private List<PartsAnimator>						m_startAnimations = new List<PartsAnimator>();
		private List<PartsAnimator>						m_finishAnimations = new List<PartsAnimator>();
		private Dictionary<string, MyMonoBehaviour.Callback>	m_listeners = new Dictionary<string, MyMonoBehaviour.Callback>();

		protected void Start()
		{	
			Initialize();
		}
		
		protected virtual void Initialize()
		{
		}

		protected virtual void StartAnimations()
		{
			var animators = GetComponentsInChildren<PartsAnimator>();
			
			foreach (var animator in animators)	 {
				m_startAnimations.Add(animator);
				m_finishAnimations.Add(animator);
				
				animator.RunStartAnimation();
			}
		}

		/// <summary>
		/// Returns false for an empty or unknown handle, and true once the callback has been passed
		/// to SafePerform.
		/// </summary>
		protected bool Call(string handle)
		{
			if ( string.IsNullOrEmpty(handle) ) {
				return false;
			}

			MyMonoBehaviour.Callback callback = null;

			if ( !m_listeners.TryGetValue(handle, out callback) ) {
				DebugAssert ("not found listener : handle name is " + handle);
				return false;
			}

			callback.SafePerform ();
			return true;
		}

		public void SetListeners(Dictionary<string, MyMonoBehaviour.Callback> listeners)
		{
			// The dictionary is held by reference, not copied, so later AddListener calls write
			// into the caller's dictionary.
			m_listeners = listeners;
			
			OnSetListeners();
		}

		/// <summary>
		/// A duplicate handle is reported through DebugAssert and the existing callback is kept.
		/// </summary>
		public void AddListener(string handle, MyMonoBehaviour.Callback callback)
		{
			MyMonoBehaviour.Callback currentCallback = null;

			if ( m_listeners.TryGetValue(handle, out currentCallback) ) {
				DebugAssert ("already exist : handle name is " + handle);
				return;
			}

			m_listeners.Add (handle, callback);
		}

		public void AddListeners(Dictionary<string, MyMonoBehaviour.Callback> listeners)
		{
			MyMonoBehaviour.Callback currentCallback = null;

			foreach (var pair in listeners) {
				if ( m_listeners.TryGetValue(pair.Key, out currentCallback) ) {
					DebugAssert ("already exist : handle name is " + pair.Key);
					continue;
				}

				m_listeners.Add (pair.Key, pair.Value);
			}
		}

		protected virtual void OnSetListeners()	{	}

		protected MyMonoBehaviour.Callback GetListener(string handle)
		{
			MyMonoBehaviour.Callback callback = null;

			if ( !m_listeners.TryGetValue(handle, out callback) ) {
				DebugAssert ("not found listener : handle name is " + handle);
				return null;
			}

			return callback;
		}

		protected void SetButtonListener(Button button, string handle)
		{
			var callback = GetListener (handle);
			SetButtonListener (button, callback);
		}

		protected void CloseAnimations(MyMonoBehaviour.Callback callback)
		{
			m_callback = callback;
			
			// If StartAnimations never ran, the list is empty and the callback fires at once.
			if (m_finishAnimations.Count == 0) {
				m_callback();
				return;
			}
			
			m_closeAnimationCounter = 0;
			m_finishAnimations.RemoveAll(a => a == null);
			
			var playAnimation = false;
			
			foreach (var animator in m_finishAnimations) {
				if (animator != null) {
					playAnimation = true;
					// Counts completions against the list after destroyed entries are dropped.
					animator.RunFinishAnimation(WaitCloseAnimation);
				}
			}
			
			if (!playAnimation) {
				m_callback();
			}
		}
		
		private void WaitCloseAnimation()
		{
			m_closeAnimationCounter++;
			
			// Example: with three finish animations, the callback fires on the third completion.
			if (m_closeAnimationCounter < m_finishAnimations.Count) {
				return;
			}
			
			m_callback();
		}
	}
}
