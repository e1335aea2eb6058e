/*
 * Holds one food object in a balloon and animates the balloon from a rate value. Add always
 * destroys any held food before parenting the new one, and IsUsing reports whether food is held.
 */
using UnityEngine;

namespace Game.View.CookingParts
{
		public class BonusBalloon : Game.Common.MyMonoBehaviour
		{
				[SerializeField] private GameObject m_foodParent;
				[SerializeField] private GameObject m_effect;

				private GameObject m_food;
				private float m_rate = 0;
				private float m_alpha = 1;
				private bool m_isAlpha = true;
				private float m_alphaRate = 0.05f;

				public void Add(GameObject child)
				{
						this.Remove();
						m_food = child;
						this.SetParent(m_food, m_foodParent, false);
				}

				public void SetRate(float value)
				{
						if (m_rate == value) return;
						m_rate = value;

						this.SetActive(m_effect, 0.5f <= value);

						// Each new value at or below 0.3 moves the alpha one step toward 0 or 1
						// and reverses at either end. The step grows by 0.001 per call, so the
						// blinking speeds up. From the start, 1 + 0.05 is clamped to 1 and the
						// direction turns downward.
						if (value <= 0.3f)
						{
								m_alpha += m_isAlpha ? m_alphaRate : - m_alphaRate;

								if (m_alpha <= 0)
								{
										m_alpha = 0;
										m_isAlpha = true;
								}

								if (m_alpha >= 1)
								{
										m_alpha = 1;
										m_isAlpha = false;
								}

								m_alphaRate += 0.001f;

								this.SetAlpha(m_alpha);
						}
				}

				public void Remove()
				{
						if (m_food != null)
						{
								GameObject.Destroy(m_food);
								m_food = null;
						}
				}

				public bool IsUsing()
				{
						return (m_food != null);
				}

				private void SetAlpha(float value)
				{
						Core.UnityUtils.SetAlphas(this.gameObject, value);
				}
		}
}
