/*
 * Adds a button cooldown to views. Each SafePerformButton variant runs its action only when the
 * timer is at or below zero, then resets the timer to 1.3 seconds. The timer counts down only
 * while the coroutine from RunSafePerformButton runs. For example, a tap at 0 s is accepted, a
 * second tap at 0.5 s is rejected, and a tap at 1.4 s passes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Game.Common
{
	public class BaseUIView : BaseView
	{
		private const float SAFE_PERFORM_BUTTON_TIME = 1.3f;

		private float 	m_safePerformButtonTime;

		protected Coroutine RunSafePerformButton()
		{
			return StartCoroutine (UpdateSafePerformButtonTime ());
		}

		/// <summary>
		/// Subtracts each frame's duration until the behaviour stops the coroutine. The timer may
		/// dip slightly below zero, which still counts as ready.
		/// </summary>
		private IEnumerator UpdateSafePerformButtonTime()
		{
			while(true) {
				if(m_safePerformButtonTime > 0f)	m_safePerformButtonTime -= Time.deltaTime;

				yield return null;
			}
		}

		protected bool IsSafePerformButton()
		{
			return m_safePerformButtonTime <= 0f;
		}

		protected bool SafePerformButton(string listener)
		{
			if ( !IsSafePerformButton() ) {
				return false;
			}

			m_safePerformButtonTime = SAFE_PERFORM_BUTTON_TIME;
			return Call (listener);
		}

		protected bool SafePerformButton(MyMonoBehaviour.Callback callback)
		{
			if ( !IsSafePerformButton() ) {
				return false;
			}

			m_safePerformButtonTime = SAFE_PERFORM_BUTTON_TIME;
			callback.SafePerform ();
			return true;
		}

		protected bool SafePerformButton<T>(Action<T> callback, T param)
		{
			if ( !IsSafePerformButton() ) {
				return false;
			}
			
			m_safePerformButtonTime = SAFE_PERFORM_BUTTON_TIME;
			callback.SafePerform (param);
			return true;
		}

		protected bool SafePerformButton<T, U>(Action<T, U> callback, T param1, U param2)
		{
			if ( !IsSafePerformButton() ) {
				return false;
			}

			m_safePerformButtonTime = SAFE_PERFORM_BUTTON_TIME;
			callback.SafePerform (param1, param2);
			return true;
		}
		
		protected bool SafePerformButton<T, U, V>(Action<T, U, V> callback, T param1, U param2, V param3)
		{
			if ( !IsSafePerformButton() ) {
				return false;
			}
			
			m_safePerformButtonTime = SAFE_PERFORM_BUTTON_TIME;
			callback.SafePerform (param1, param2, param3);
			return true;
		}
	}
}
