/*
 * Gives access to one scene object of type T: the first access searches the loaded scene, and the
 * result is cached for later calls.
 */
using UnityEngine;

namespace Core
{
    //----------------------------
    // C#で実装するシングルトンクラス
    //----------------------------
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour{
        // インスタンスの実体
        static private T s_instance; 
        public SingletonMonoBehaviour(){}
        public static T GetInstance {
            get{
                // Unity's overloaded null check also treats a destroyed object as null, so the
                // search runs again after the cached instance is destroyed.
                if(s_instance == null){
                    s_instance = (T)FindObjectOfType(typeof(T));
                }
                return s_instance;
            }
        }
    }
}
