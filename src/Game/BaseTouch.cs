/*
 * Base touch handler: empty virtual touch callbacks, with TouchEnded returning false, plus virtual
 * Start and Update that subclasses override and call through base.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Common;

namespace Game {
namespace View {
namespace CookingParts {
	public class BaseTouch : MyMonoBehaviour {
		public virtual void TouchBegan(Vector2 touchPos) {
			
		}
		public virtual void TouchMoved(Vector2 touchPos) {
			
		}
		public virtual bool TouchEnded(Vector2 touchPos, List<GameObject> drops) {
			return false;
		}
		protected virtual void Start() {
		}
		protected virtual void Update() {
		}
	}
}
}
}
