// Stand-in for the Unity engine: UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityAction).
// An event keeps the listeners added at run time and calls them in order on Invoke. Inspector
// (persistent) listeners live in scene and prefab files, which are not here, so there are none.
// Instantiate gives the copy a fresh event without the run-time listeners, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase : ICopiedOnInstantiate
	{
		readonly List<Delegate> m_calls = new List<Delegate>();

		protected void AddCall(Delegate call) { if (call != null) m_calls.Add(call); }
		protected Delegate[] Calls() { return m_calls.ToArray(); }

		public void RemoveAllListeners() { m_calls.Clear(); }

		object ICopiedOnInstantiate.CopyForInstantiate() { return Activator.CreateInstance(GetType(), true); }
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void Invoke()
		{
			foreach (Delegate d in Calls()) ((UnityAction)d)();
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Calls()) ((UnityAction<T0>)d)(arg0);
		}
	}
}
