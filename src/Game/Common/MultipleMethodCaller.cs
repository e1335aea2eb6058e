/*
 * Runs a batch of delegates that each take a completion callback, either all at once or one after
 * another, and performs one completion callback once every entry has reported. Both modes share
 * the counters and flag set by SetCallbacks. Each entry's report goes to OnComplete, which fires
 * the batch completion when the finished count reaches the total. Overloads taking
 * MyMonoBehaviour.Callback wrap each delegate and then take the same path.
 */
using System.Collections.Generic;

namespace Game.Common
{
	public class MultipleMethodCaller : Definitions
	{
		/// <summary>
		/// Set when a batch starts and cleared just before its completion callback; while it is
		/// set, new batch requests are dropped.
		/// </summary>
		private bool							m_isMultipleLoading;
		private int								m_callbackTotalCount;		
		private int								m_callbackFinishCount;		
		private Callback						m_complete;
		private System.Action<Callback>[]		m_callbacks;

		public MultipleMethodCaller() {}

		public bool IsLoading()
		{
			return m_isMultipleLoading;
		}

		public void CallAtOnce(Callback complete, params System.Action<Callback>[] callbacks)
		{
			Call(CallAtOnce, complete, callbacks);
		}

		public void CallWithSequence(Callback complete, params System.Action<Callback>[] callbacks)
		{
			Call(CallWithSequence, complete, callbacks);
		}

		private void Call(Callback call, Callback complete, params System.Action<Callback>[] callbacks)
		{
			// A request made while a batch is running is ignored, and its complete callback is
			// never performed.
			if (m_isMultipleLoading) { return; }
			SetCallbacks(complete, callbacks);
			SafePerform(call);
		}

		private void SetCallbacks(Callback complete, params System.Action<Callback>[] callbacks)
		{
			m_isMultipleLoading = true;
			m_complete = complete;
			m_callbacks = callbacks;
			m_callbackTotalCount = callbacks.Length;
			m_callbackFinishCount = 0;
		}

		/// <summary>
		/// Null entries are not called and are taken off the total, so they never hold up
		/// completion; after the loop the reports are checked against the reduced total, so
		/// completion also fires here when no entry is left or all reported before a null one.
		/// </summary>
		private void CallAtOnce()
		{		
			foreach(var callback in m_callbacks)
			{
				if (callback == null)
				{
					m_callbackTotalCount--;
					continue;
				}
				callback(OnComplete);
			}
			CompleteIfAllFinished();
		}

		private void CallWithSequence()
		{
			if (!m_isMultipleLoading) { return; }
			if (m_callbackTotalCount <= m_callbackFinishCount) { return; }
			// The finished count doubles as the index of the next entry: after two reports, entry
			// 2 runs.
			var callback = m_callbacks[m_callbackFinishCount];
			if (callback == null)
			{
				// A null entry counts as finished at once, so the sequence moves on to the next
				// entry.
				OnCallback();
			}
			else
			{
				callback(OnCallback);
			}	
		}

		private void OnComplete()
		{
			++m_callbackFinishCount;
			CompleteIfAllFinished();
		}

		private void CompleteIfAllFinished()
		{
			if (m_callbackFinishCount < m_callbackTotalCount) { return; }
			if (!m_isMultipleLoading) { return; }
			// The flag is cleared first so the completion callback can start a new batch, and so a
			// later report cannot fire completion a second time.
			m_isMultipleLoading = false;
			SafePerform(m_complete);			
		}

		private void OnCallback()
		{
			OnComplete();
			CallWithSequence();
		}

		public void CallAtOnce(MyMonoBehaviour.Callback complete, params System.Action<MyMonoBehaviour.Callback>[] callbacks)
		{
			CallAtOnce(Convert(complete), Convert(callbacks));
		}

		public void CallWithSequence(MyMonoBehaviour.Callback complete, params System.Action<MyMonoBehaviour.Callback>[] callbacks)
		{
			CallWithSequence(Convert(complete), Convert(callbacks));
		}

		private System.Action<Callback> Convert(System.Action<MyMonoBehaviour.Callback> callback)
		{
			return (complete) => {
				callback(()=>{
					complete();
				});
			};
		}

		private System.Action<Callback>[] Convert(System.Action<MyMonoBehaviour.Callback>[] callbacks)
		{
			var list = new List<System.Action<Callback>>();
			foreach(var callback in callbacks)
			{
				list.Add(Convert(callback));
			}
			return list.ToArray();
		}
	}
}
