/*
 * Base class for infinite-scroll panel controllers. Its virtual hooks do nothing here, and
 * GetIndex maps any index into the range of the item count.
 */
using Game.Common;
using UnityEngine;

namespace Game.View.Common
{
	public class InfiniteScrollPanelController : MyMonoBehaviour
	{
		public virtual void OnUpdateItem(int index, GameObject panel)
		{
		}

		public virtual void OnPostSetupItems()
		{
		}

		public virtual void SetUpdateList(Callback callback)
		{
		}

		public virtual void SetRecreateList(Callback callback)
		{
		}

		protected int GetIndex(int index, int itemNum)
		{
			if (itemNum <= 0) {
				return 0;
			}
			if (0 < index) {
				return index % itemNum;
			}
			// Indices of zero or below are moved up by whole multiples of itemNum. For example,
			// index -3 with 5 items gives -3 + 5*(0+1) = 2.
			return (index + itemNum * (Mathf.Abs(index / itemNum) + 1)) % itemNum;
		}
	}
}
