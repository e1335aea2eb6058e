/*
 * Extends TrophyVO for cats, with a CatMasterVO supplied through SetCatMaster and handed to the
 * base class through GetTrophyMaster. The location checks read the master directly and need it
 * set, while GetRearDisplayRate and IsStreaming fall back to 0 and false when it is missing.
 */
namespace Game
{
	namespace VO
	{
		public class CatVO : TrophyVO
		{
			// コンストラクタ
			public CatVO(Data data) : base(data) { }

			// 回る寿司かどうか
			public bool IsShipCat()
			{
				return m_catMaster.IsShipCat();
			}

			//-------------
			// どの場所にいるか判定
			//-------------

			// ホテルに立ってる人か？
			public bool IsHotelCat()
			{
				return m_catMaster.IsHotelCat();
			}

			// メニューに立ってる人か？
			public bool IsMenuCat()
			{
				return m_catMaster.IsMenuCat();
			}

			// ヘッダーに立ってる人か？
			public bool IsHeaderCat()
			{
				return m_catMaster.IsHeaderCat();
			}

			// UIに立っている人？
			public bool IsUICat()
			{
				// True when the cat belongs to any of the ship, hotel, menu or header spots.
				return IsShipCat() || IsHotelCat() || IsMenuCat() || IsHeaderCat();
			}

			public CatMasterVO GetCatMaster() { return m_catMaster; }

			protected override TrophyMasterVO GetTrophyMaster() { return m_catMaster; }

			// プレハブのパス取得
			public override string GetPrefabPath()
			{
				// The path uses the group type twice, as the folder and as the file prefix,
				// followed by the level, and each number is padded by Core.Utils.ZeroPadding.
				return string.Concat("Prefab/Home/Cats/",
					Core.Utils.ZeroPadding(GetGroupType(), 2), "/",
					Core.Utils.ZeroPadding(GetGroupType(), 2), "_",
					Core.Utils.ZeroPadding(GetLevel(), 2)
					);
			}

			/// <summary>
			/// The public name and both private variants build the same string.
			/// </summary>
			public string GetAssetBundleName() { return  "cat/" + Core.Utils.ZeroPadding(GetGroupType(), 2); }
			private string GetHomeAssetBundleName() { return  "cat/" + Core.Utils.ZeroPadding(GetGroupType(), 2); }
			private string GetGalleryAssetBundleName() { return  "cat/" + Core.Utils.ZeroPadding(GetGroupType(), 2); }

			public void SetCatMaster(CatMasterVO value)
			{
				m_catMaster = value;
			}

			public float GetRearDisplayRate()
			{
				if (m_catMaster == null) { return 0f; }
				return m_catMaster.GetRearDisplayRate();
			}

			public bool IsStreaming()
			{
				if (m_catMaster == null) { return false; }
				return m_catMaster.IsSushiFirstCat();
			}


			private CatMasterVO m_catMaster;
		}
	}
}
