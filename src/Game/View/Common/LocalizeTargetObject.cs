/*
 * Base class whose ReloadText hook does nothing until a subclass overrides it.
 */
using Game.Common;

namespace Game.View.Common
{
	public class LocalizeTargetObject : MyMonoBehaviour
	{
		public virtual void ReloadText()
		{
		}
	}
}
