/*
 * Base class offering a parameterless Callback delegate, invoke helpers that do nothing for null
 * delegates, and Convert in both directions between Callback and MyMonoBehaviour.Callback;
 * converted delegates also accept a null wrapped callback.
 */
using System;

namespace Game.Common
{
	public class Definitions
	{
		public delegate void Callback();
		public Definitions()
		{
		}

		protected void SafePerform(Callback callback)
		{
			if (callback != null) {
				callback.Invoke ();
			}
		}

		protected void SafePerform<T>(Action<T> callback, T param)
		{
			if (callback != null) {
				callback.Invoke (param);
			}
		}

		protected void SafePerform<T, U>(Action<T, U> callback, T param1, U param2)
		{
			if (callback != null) {
				callback.Invoke (param1, param2);
			}
		}

		protected MyMonoBehaviour.Callback Convert(Callback callback)
		{
			return delegate {
				SafePerform (callback);
			};
		}
		
		protected Callback Convert(MyMonoBehaviour.Callback callback)
		{
			return delegate {
				if (callback != null) {
					callback.Invoke ();
				}
			};
		}
	}
}
