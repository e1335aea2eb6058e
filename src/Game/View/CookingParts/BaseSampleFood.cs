using UnityEngine;
using Game.VO;

namespace Game.View.CookingParts
{
	/// <summary>
	/// 料理完成見本食器レンダラークラスのインターフェース
	/// </summary>
	public interface BaseSampleFood
	{
		/// <summary>
		/// レシピと店舗情報から、料理完成見本食器を作成して返します。
		/// </summary>
		/// <param name="recipe">設定するレシピ情報</param>
		/// <param name="kitchen">設定する店舗情報（スコア計算用）</param>
		/// <returns>
		/// 作成の場合はtrue、参照困難な場合はfalse
		/// </returns>
		bool CreateSampleFood(RecipeMasterVO recipe, KitchenVO kitchen);

        /// <summary>
        /// 料理の元タイプを返す.
        /// </summary>
        /// <returns></returns>
	    int GetBaseType();
	}
}
