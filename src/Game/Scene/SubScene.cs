/*
 * Scene that disables the back key as soon as its Awake runs, overriding BaseScene's Awake.
 */
using UnityEngine;

namespace Game.Scene
{
    public class SubScene : BaseScene
    {
        public SubScene()
        {
        }

        //////////////////////////////////////////////
        /// Method
        //////////////////////////////////////////////
        protected override void Awake()
        {
            EnableBackKey(false);
        }
    }
}
