/*
 * Sets a bar's fill by scaling one axis of its Transform to a rate clamped to 0 to 1. It also
 * tints or fades the bar through its SpriteRenderer when the bar has one.
 */
using Game.Common;
using Core;
using UnityEngine;

namespace Game.View.Common
{
	public class Gauge : MyMonoBehaviour
	{
		#region Inspector
		[SerializeField]
		private Transform m_bar;
		[SerializeField]
		private DIRECTION m_direction;
		#endregion

		#region Function

		//UIの更新
		public virtual void SetRate (float rate)
		{
			if (m_bar == null) {
				return;
			}
			rate = Mathf.Clamp (rate, 0f, 1f);
			m_bar.localScale = GetScale (rate, m_bar.localScale);
		}  
		#endregion

		//Scaleの取得
		private Vector3 GetScale (float rate, Vector3 scale)
		{
			// VERTICAL scales x and HORIZONTAL scales y; e.g. rate 1.5 on a HORIZONTAL bar clamps
			// to 1 and sets y scale to 1.
			if (IsVertical ()) {
				return new Vector3 (rate, scale.y, scale.z);
			}
			return new Vector3 (scale.x, rate, scale.z);
		}
			
		private bool IsVertical ()
		{
			return m_direction == DIRECTION.VERTICAL;
		}

		private bool IsHorizontal ()
		{
			return m_direction == DIRECTION.HORIZONTAL;
		}

		//色の設定
		public void SetColor (Color value)
		{
			// m_bar must be assigned here; only SetRate checks it for null.
			SpriteRenderer image = m_bar.GetComponent<SpriteRenderer> ();
			if (image == null) {
				return;
			}
			image.color = value;
		}

		//αの設定
		public void SetAlpha (float alpha)
		{
			SpriteRenderer image = m_bar.GetComponent<SpriteRenderer> ();
			if (image == null) {
				return;
			}
			Color color = image.color;
			color.a = alpha;
			image.color = color;
		}
		
		private enum DIRECTION
		{
			VERTICAL,
			HORIZONTAL
		}
	}
}
