using UnityEngine;
using Core;
using Game.Common;

namespace Game.View.Common
{
    /// <summary>
    /// マスタ更新窓
    /// </summary>
    public class UpdateMasterWindow : BasePopup 
    {
        /// <summary>
        /// コールバックストア
        /// </summary>
        public MyMonoBehaviour.Callback m_start;

        /// <summary>
        /// ファクトリー
        /// </summary>
        /// <returns>The build.</returns>
        public static GameObject Build()
        {
            return BasePopup.Build("Prefab/Common/UI_common/LoadMaster");
        }

        /// <summary>
        /// 自コールバックセット
        /// </summary>
        /// <param name="start">Start.</param>
        public void SetCallback(Game.Common.MyMonoBehaviour.Callback start)
        {
            this.m_start = start;
        }

        /// <summary>
        /// 開始押下
        /// </summary>
        public void OnStart()
        {

            // The callback goes to Close, then the reference is dropped so a second press passes
            // null.
            this.Close(this.m_start , true, true);
            this.m_start = null;

            // se.
            Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Tap);        
        }
    }
}
