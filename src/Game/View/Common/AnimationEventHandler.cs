/*
 * Wraps the Animator on the same object. It plays, pauses, stops, seeks and changes speed on layer
 * 0, and passes animation events to registered callbacks. OnFinish events call the listener stored
 * under FINISH_HANDLE, and OnCall events call the listener keyed by their string parameter.
 * Seeking by handle finds that event's time in the current clip and divides it by the clip length
 * to get a normalized position. Seek and Stop both end with SetEnable(animator, false).
 */
using UnityEngine;
using System.Collections.Generic;

using Game.Common;

namespace Game.View.Common
{
	[RequireComponent(typeof(Animator))]
	public class AnimationEventHandler : MyMonoBehaviour
    {
		/// <summary>
		/// Maps handle names to callbacks; if an event fires for a handle with no entry,
		/// DebugAssert reports it.
		/// </summary>
		Dictionary<string, Callback> m_listeners = new Dictionary<string, Callback>();

		public static readonly string FINISH_HANDLE = "FINISH_HANDLE";

		/// <summary>
		/// ハンドラー名に対応する処理を登録する.
		/// </summary>
		public void SetListener( string name, Callback method)
		{
			if (m_listeners == null)
			{
				m_listeners = new Dictionary<string, Callback>();
			}
			// Clears every existing listener, so afterwards only the given handle is registered.
			m_listeners.Clear();
			m_listeners.Add(name, method);
		}
		/// <summary>
		/// ハンドラー名に対応する処理を登録する.既存項目は上書きされない.
		/// </summary>
		public void AddListener(string name, Callback method)
		{
			if (m_listeners == null)
			{
				m_listeners = new Dictionary<string, Callback>();
			}
			// Dictionary.Add throws ArgumentException when the name is already registered.
			m_listeners.Add(name, method);
		}

		public void SetListeners(Dictionary<string, Callback> values)
		{
			if (values == null)
			{
                // Null input empties the current listeners. Otherwise the caller's dictionary
                // itself becomes the table, so changes the caller makes to it later are seen here.
                m_listeners.Clear();
                return;
			}
            m_listeners = values;
		}

		public void AddListeners(Dictionary<string, Callback> listeners)
		{
			Callback callee = null;

			foreach (KeyValuePair<string,Callback> listener in listeners)
			{
				// Names already present are reported through DebugAssert and skipped, so the
				// existing callback is kept.
				if (m_listeners.TryGetValue(listener.Key, out callee))
				{
					DebugAssert("already exist : handle name is " + listener.Key);
					continue;
				}
				m_listeners.Add(listener.Key, listener.Value);
            }
		}

        /// <summary>
        /// シーケンスの再生を開始する
        /// </summary>
        public void Play ()
	    {
	        Animator animator = GetAnimator ();
	        SetEnable (animator);
        }

	    /// <summary>
	    /// シーケンスの再生を開始し再生位置をセットする
	    /// </summary>
	    /// <param name="handle">ハンドル.</param>
	    public void Play ( string handle )
	    {
	        Animator animator = GetAnimator ();
	        SetEnable (animator);

			// Converts the event time into a fraction of the clip length; e.g. an event at 0.5 s
			// in a 2 s clip gives 0.25.
			float time = GetEventHandleTime(handle) / GetEndTime();

			// アニメーション再生
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo (0);		// レイヤー0を取得
			// Restarts the current layer-0 state at that fraction.
			animator.Play(state.fullPathHash, 0, time);							// 指定のanimation Seek
		}

	    /// <summary>
	    /// シーケンスの再生を一時停止する
	    /// </summary>
	    public void Pause ()
	    {
	        Animator animator = GetAnimator ();
	        SetEnable (animator, false);
	    }

	    /// <summary>
	    /// シーケンスの再生を停止する
	    /// </summary>
	    public void Stop ()
	    {
	        Animator animator = GetAnimator ();
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			// Rewinds to time 0 before disabling, so the Animator is left at the start.
			animator.Play( state.fullPathHash, 0, 0 );
			SetEnable(animator, false);
		}

		private float GetEventHandleTime( string handle )
		{
			AnimationEvent editorPlay = GetAnimationEvent(handle);
			if (editorPlay == null)
			{
				// Gives 0 when no matching event exists, so seeking to an unknown handle goes to
				// the start.
				return 0;
			}

			return editorPlay.time;
		}

		private AnimationEvent GetAnimationEvent(string handle)
		{
			Animator animator = GetAnimator();

			// アニメーションの種類を指定 変更直後でもアニメーションの再生位置取得できるよう更新
			animator.Update(0);

			// Only events of the first clip playing on layer 0 are searched.
			AnimationEvent[] soundEvents = animator.GetCurrentAnimatorClipInfo(0)[0].clip.events;
			foreach (AnimationEvent soundEvent in soundEvents)
			{
				// The finish handle matches any OnFinish event, whatever its parameter; other
				// handles need an OnCall event whose string parameter equals the handle.
				if (handle == FINISH_HANDLE)
				{
					if (soundEvent.functionName == "OnFinish")
					{
						return soundEvent;
					}
				}
				else
				{
					if (soundEvent.functionName == "OnCall" && soundEvent.stringParameter == handle)
					{
						return soundEvent;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// SeekSet and SeekEnd pass normalized 0 and 1, the start and end of the current state.
		/// </summary>
		public void SeekSet( )
		{
			Seek(0f, true);
		}
		public void SeekEnd(  )
		{
			Seek(1f, true);
		}
		public void Seek( string handle )
		{
			// Event times are in seconds, so they are passed as not normalized and divided by the
			// clip length in Seek.
			Seek(GetEventHandleTime( handle ), false );
		}
		public void Seek( float time, bool isNormalize = false)
		{
			float max = GetEndTime();

			float fTime = time;
			// Seconds are normalized by the clip length; e.g. 1.5 s in a 3 s clip becomes 0.5.
			// When the length is 0, the time is used unchanged.
			if( !isNormalize && max != 0 )
			{
				fTime = time / max;
			}

			Animator animator = GetAnimator ();
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			animator.Play(state.fullPathHash, 0, fTime );
			// Update(0) applies the new pose before the Animator is disabled, so the seeked frame
			// is what shows while stopped.
			animator.Update(0);
			SetEnable(animator, false);
		}

        /// <summary>
        /// 再生速度を変更する
        /// </summary>
        /// <param name="value">倍数（1で通常）</param>
        public void SetSpeed ( float value )
	    {
	        Animator animator = GetAnimator ();

			if ( animator == null )
			{
				return;
			}

	        // Negative speeds are clamped to 0.
	        animator.speed = Mathf.Max ( 0 , value );
	    }

	    /// <summary>
	    /// 速度を加算する
	    /// </summary>
	    /// <param name="value"></param>
	    public void AddSpeed  ( float value )
	    {
		    SetSpeed ( GetSpeed() + value );
	    }

	    /// <summary>
	    /// 現在の再生速度を取得する
	    /// </summary>
	    public float GetSpeed ()
	    {
	        Animator animator = GetAnimator();
			if( animator == null )
			{
				// Gives 0 when no Animator is found.
				return 0.0f;
			}
	        return animator.speed;
	    }

		/// <summary>
		/// アニメーションの終了位置を呼ぶ
		/// </summary>
		private float GetEndTime()
		{
			AnimationClip animationClip = GetAnimationClip();
			if( animationClip == null)
			{
				return 0;
			}
			return animationClip.length;
		}
		private AnimationClip GetAnimationClip()
		{
			Animator animator = GetAnimator();

			// Enables the Animator and updates it with zero time so the clip info matches the
			// current state; any GetEndTime call therefore leaves the Animator enabled.
			SetEnable( animator );
			// アニメーションの種類を指定 変更直後でもアニメーションの再生位置取得できるよう更新
			animator.Update(0);

			AnimatorClipInfo[] infos = animator.GetCurrentAnimatorClipInfo(0);
			if (infos == null || infos.Length <= 0)
			{
				// With no clip on layer 0 this returns null, and GetEndTime then returns 0.
				return null;
			}
			return infos[0].clip;
		}
		/// <summary>
		/// アニメーション終了ハンドラー
		/// </summary>
		private void OnFinish()
		{
			OnCall(FINISH_HANDLE);
		}

		/// <summary>
		/// 呼び出しハンドラー
		/// </summary>
		private void OnCall( string handle)
		{
			Call(handle);
		}

		/// <summary>
		/// 指定ハンドラーに対応した関数を呼ぶ.
		/// </summary>
		private void Call(string handle)
		{
			// A missing listener yields null, which is then passed to SafePerform.
			SafePerform(GetListener(handle));
		}

		private Callback GetListener(string handle)
		{
			Callback callee = null;
			if (m_listeners == null)
			{
				DebugAssert("not found listener : handle name is " + handle);
				return null;
			}
            if (!m_listeners.TryGetValue(handle, out callee))
			{
				DebugAssert("not found listener : handle name is " + handle);
				return null;
			}
			return callee;
		}

		/// <summary>
		/// Animatorの取得.
		/// </summary>
		private Animator GetAnimator()
		{
			return GetComponent<Animator>();
		}
	}
}
