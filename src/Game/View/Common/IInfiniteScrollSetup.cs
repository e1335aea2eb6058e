using UnityEngine;

namespace Game.View.Common
{
    /// <summary>
    /// itemCount is an item index despite its name, as its doc says.
    /// </summary>
    public interface IInfiniteScrollSetup
    {
        /// <summary>
        /// アイテム一括設定した直後に呼ばれます。
        /// </summary>
        void OnPostSetupItems();

        /// <summary>
        /// アイテム更新時に呼ばれます。
        /// </summary>
        /// <param name="itemCount">更新されるアイテム番号。</param>
        /// <param name="obj"></param>
        void OnUpdateItem(int itemCount, GameObject obj);

    }
}
