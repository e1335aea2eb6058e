/*
 * Keeps at most one live popup GameObject per prefab name in a static dictionary shared by all
 * subclasses. GetInstance returns the cached object or builds and caches a new one, and Dispose
 * evicts the named entries and closes their popups.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Common
{
    public abstract class SingletonPopup : BasePopup
    {
        // ============
        // construction
        // ============
        protected SingletonPopup()
        {
        }

        /// <summary>
        /// Keyed by prefab name. An entry may hold a destroyed object, which the Unity null checks
        /// in GetInstance and Dispose treat as absent.
        /// </summary>
        protected static Dictionary<string, GameObject> sys = new Dictionary<string, GameObject>();

        public static new GameObject GetInstance(string prefabName)
        {
            if (sys.ContainsKey(prefabName) && sys[prefabName] != null)
            {
                return sys[prefabName];
            }

            sys[prefabName] = BasePopup.Build(prefabName, new BasePopup.Param(true, true, false));
            return sys[prefabName];
        }

        public static void Dispose(List<string> prefabNames)
        {
            GameObject go = null;
            foreach(string prefabName in prefabNames)
            {
                sys.TryGetValue(prefabName, out go);
                if(go == null)
                {
                    continue;
                }

                // The entry is removed before Close, so it is dropped even when the object carries
                // no SingletonPopup component.
                sys.Remove(prefabName);
                SingletonPopup popup = MyMonoBehaviour.GetComponent<SingletonPopup>(go, false);
                if(popup != null)
                {
                    popup.Close(true, true);
                }
            }
        }
    }
}
