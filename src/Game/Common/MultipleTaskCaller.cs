/*
 * Processes queued values one at a time through a single method and starts the next value only
 * after the previous one reports back. It performs the finish callback once the queue is empty.
 * Values passed during a run are appended and picked up by the same loop.
 */
using System.Collections.Generic;

namespace Game.Common
{
	public class MultipleTaskCaller<T> : Definitions where T: class
	{
		private System.Action<T, Callback>	m_method;
		private List<T>						m_values = new List<T>();
		private Callback					m_finish;
		private bool						m_isRunning;

		public MultipleTaskCaller(){}

		public void SetMethod(System.Action<T, Callback> value)
		{
			m_method = value;
		}

		public void SetMethod(System.Action<T, MyMonoBehaviour.Callback> value)
		{
			m_method = (v, callback) => {
				value(v, () =>
				{
					SafePerform(callback);
				});
			};
		}

		public void SetOnFinish(Callback value)
		{
			m_finish = value;
		}

		public bool IsRunning()
		{
			return m_isRunning;
		}

		public bool ExistMethod()
		{
			return m_method != null;
		}

		public void Call(params T[] value)
		{
			if (value == null) { return; }
			// Values are appended even while a run is active; only an idle caller starts the loop.
			m_values.AddRange(value);
			if (m_isRunning) { return; }
			Call();
		}

		public List<T> GetValues()
		{
			return m_values;
		}

		private void Call()
		{
			if (m_values == null) { return; }
			if (m_values.Count <= 0) 
			{
				// If the caller is idle and nothing is queued, for example after Call with an
				// empty array, finish is still performed.
				OnFinish();
				return;
			}
			m_isRunning = true;
			var value = m_values[0];
			SafePerform(m_method, value, () => {
				m_values.RemoveAt(0);			// 正常終了したので削除
				Call();		
			});		
		}

		private void OnFinish()
		{
			m_isRunning = false;
			SafePerform(m_finish);
		}
	}
}
