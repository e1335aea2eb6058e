/*
 * Applies one method to every value of an array, either to all values at once or to each in turn.
 * It performs the completion callback once as many reports have arrived as there are values. Call
 * checks the input and stores the run state, and both runners hand OnComplete or OnCallback to the
 * method as the per-value report. OnComplete counts the reports against the array length.
 */
using System.Collections.Generic;

namespace Game.Common
{
	public class MultipleValueCaller<T> : Definitions where T : class
	{
		private System.Action<Callback,T>	m_method;
		private T[]							m_values;
		private Callback					m_onCompleted;
		private int 						m_totalFinishCount;
		private bool						m_isRunning;

		public MultipleValueCaller() {}

		public void CallAtOnce(MyMonoBehaviour.Callback onCompleted, System.Action<MyMonoBehaviour.Callback, T > method, List<T> values)
		{
			Call(CallAtOnce, onCompleted, method, values.ToArray());
		}

		public void CallAtOnce(MyMonoBehaviour.Callback onCompleted, System.Action<MyMonoBehaviour.Callback, T > method, params T[] values)
		{
			Call(CallAtOnce, onCompleted, method, values);
		}

		public void CallAtOnce(Callback onCompleted, System.Action<Callback,T > method, params T[] values )
		{
			Call(CallAtOnce, onCompleted, method, values);
		}

		public void CallWithSequence(MyMonoBehaviour.Callback onCompleted, System.Action<MyMonoBehaviour.Callback , T > method, params T[] values)
		{
			Call(CallWithSequence, onCompleted, method, values);
		}

		public void CallWithSequence(Callback onCompleted, System.Action<Callback,T > method, params T[] values)
		{
			Call(CallWithSequence, onCompleted, method, values);
		}

		private void Call(Callback call, Callback onCompleted, System.Action<Callback,T > method, params T[] values)
		{
			// A request made while a run is active is dropped without performing its completion.
			if (m_isRunning) { return; }
			// Null or empty values, or a null method, complete at once without starting a run.
			if (values == null) { SafePerform(onCompleted); return; }
			if (values.Length <= 0) 
			{ 
				SafePerform(onCompleted); 
				return; 
			}
			if (method == null) 
			{ 
				SafePerform(onCompleted); 
				return; 
			}
			m_values = values;
			m_method = method;
			m_onCompleted = onCompleted;
			m_isRunning = true;
			m_totalFinishCount = 0;
			SafePerform(call);
		}

		private void Call(Callback call, MyMonoBehaviour.Callback onCompleted, System.Action<MyMonoBehaviour.Callback, T> method, params T[] values)
		{
			Call(call, Convert(onCompleted), Convert(method), values);
		}

		private System.Action<Callback, T> Convert(System.Action<MyMonoBehaviour.Callback, T> method)
		{
			return (callback, value) => {
				SafePerform(method, Convert(callback), value);
			};
		}

		private void CallAtOnce()
		{
			if (m_values == null) { return; }
			if (m_totalFinishCount > m_values.Length) { return; }
			if (m_method == null) { return; }
			foreach(var value in m_values)
			{
				SafePerform(m_method, OnComplete, value);
			}
		}

		private void CallWithSequence()
		{
			if (m_values == null) { return; }
			if (m_totalFinishCount >= m_values.Length) { return; }
			if (m_method == null) { return; }
			// The finished count is the index of the next value. With three values, reports one
			// and two start values 1 and 2, and the third report completes the run.
			SafePerform(m_method, OnCallback, m_values[m_totalFinishCount]);
		}

		private void OnCallback()
		{
			OnComplete();
			// After the last report the flag is already cleared, so no further value is started.
			if (m_isRunning)
			{
				CallWithSequence();
			}
		}

		private void OnComplete()
		{
			++m_totalFinishCount;
			if (m_totalFinishCount < m_values.Length) { return; }
			if (!m_isRunning) { return; }
			// The flag is cleared before the callback so that the callback can start a new run.
			m_isRunning = false;
			SafePerform(m_onCompleted);			
		}
		
	}
}
