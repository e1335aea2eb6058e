/*
 * Builds the interior and kitchen scenery for a shop type. The prefab paths are formed from the
 * shop type string, and each instance is parented under its serialized transform. Create always
 * builds the interior before the kitchen.
 */
using UnityEngine;

namespace Game.View.CookingParts
{
		public class Cooking : Game.Common.MyMonoBehaviour
		{
				[SerializeField] private Transform m_interiorParent;
				[SerializeField] private Transform m_kitchenParent;

				private Transform m_interiorBg;
				private Transform m_kitchenBg;
				private GameObject m_kitchen;
				private GameObject m_interior;

				public Transform GetInteriorBg()
				{
						return m_interiorBg;
				}

				public Transform GetKitchenBg()
				{
						return m_kitchenBg;
				}

				public void Create(string shopType)
				{
						this.CreateInterior(shopType);
						this.CreateKitchen(shopType);
				}

				private void CreateKitchen(string shopType)
				{
						string path = "Prefab/Stage/" + shopType + "/Kitchen/Kitchen";


						// Any earlier kitchen is destroyed before the new one is made, so
						// switching shop types leaves only one kitchen instance.
						if (m_kitchen != null)
						{
								GameObject.Destroy(m_kitchen);
								m_kitchen = null;
						}

						m_kitchen = this.SetPrefab(path, m_kitchenParent, false);
				}

				private void CreateInterior(string shopType)
				{
						string path = "Prefab/Stage/" + shopType + "/Interior/Interior";

						// The same replace-before-create rule keeps a single interior instance.
						if (m_interior != null)
						{
								GameObject.Destroy(m_interior);
								m_interior = null;
						}

						m_interior = this.SetPrefab(path, m_interiorParent, false);
				}
		}
}
