/*
 * Holds one fortune result as a Data struct passed in at construction and exposes its fields
 * through read-only getters; nothing changes it afterwards.
 */
using UnityEngine;

namespace Game.VO
{
	public class FortuneVO
	{
		public struct Data
		{
			public string		date;
			public int			fortune_rank;
			public string		lucky_food_image;
			public int			love_fortune;
			public int			money_fortune;
			public int			health_fortune;
			public string		lucky_food_name;
		}

		/// <summary>
		/// Stored by value, so later changes to the caller's struct do not reach this object.
		/// </summary>
		private FortuneVO.Data m_data;
		
		public FortuneVO( FortuneVO.Data data )
		{
			m_data = data;
		}

		//おみくじランクを渡す
		public int GetFortuneRank()
		{
			return m_data.fortune_rank;
		}

		//ラッキーメニューの画像を渡す
		public string GetLuckyFoodImage()
		{
			return m_data.lucky_food_image;
		}

		//恋愛運を渡す
		public int GetLoveFortuneRate()
		{
			return m_data.love_fortune;
		}

		//金運を渡す
		public int GetMoneyFortuneRate()
		{
			return m_data.money_fortune;
		}

		//健康運を渡す
		public int GetHealthFortuneRate()
		{
			return m_data.health_fortune;
		}

		//ラッキーメニューの名前
		public string GetLuckyFoodName()
		{
			return m_data.lucky_food_name;
		}
	}

}
