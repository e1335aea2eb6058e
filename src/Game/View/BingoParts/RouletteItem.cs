/*
 * One roulette slot: an animation-event handler whose start point is set from its index, whose
 * number text is set directly, and whose shown sprite is copied each frame from an assigned source
 * Image.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.View.Common;

namespace Game.View.BingoParts
{
	public class RouletteItem : AnimationEventHandler
	{
		public static readonly string CENTER_HANDLE = "CENTER_HANDLE";

		[SerializeField]
		private Image m_image;
		[SerializeField]
		private Text m_number;

		private int m_index;
		private int m_count = 1;
		private Image m_sourceImage;

		private void Update()
		{
			if (m_sourceImage == null)
			{
				return;
			}

			if (m_sourceImage.sprite == null)
			{
				return;
			}

			SetSprite(m_image, m_sourceImage);
		}

		public void SetIndex(int value)
		{
			this.m_index = value;
		}

		public void SetCount(int value)
		{
			this.m_count = value;
		}

		public void SetupRoulette()
		{
			// With 4 slots, index 3 seeks to 0.75 and index 0 seeks to 0, so the slots start
			// evenly spaced.
			Seek(m_index * (1f / m_count), true);
		}

		public void StartRoulette()
		{
			Play();
		}

		public void StopRoulette()
		{
			Stop();
		}

		public void SetNumber(int value)
		{
			SetText(m_number, value);
		}

		public void SetImage(Image value)
		{
			m_sourceImage = value;
		}
	}
}
