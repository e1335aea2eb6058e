/*
 * Places a text and an image side by side whenever the text changes. Depending on
 * m_textIsFrontObject, either the image is moved to follow the text or the text is moved to follow
 * the image. Both placements add an offset taken from the text's horizontal alignment, so left,
 * centre and right anchored text are handled alike.
 */
using UnityEngine;

using Game.Common;

namespace Game.View.Common
{
	using UI = UnityEngine.UI;

	public class AlignmentTextImage : MyMonoBehaviour
	{
		[SerializeField] private UI.Text	m_text;
		[SerializeField] private UI.Image	m_image;
		/// <summary>
		/// Width given to each character when estimating text length; rendered glyph widths are not
		/// measured.
		/// </summary>
		[SerializeField] private int		m_fontSize;
		[SerializeField] private bool		m_textIsFrontObject = true;

		/// <summary>
		/// 文字を置く.
		/// </summary>
		public void SetText( float message )
		{
			SetText(message.ToString());
		}
		/// <summary>
		/// 文字を置く.
		/// </summary>
		public void SetText(int message)
		{
			SetText( message.ToString());
		}
		/// <summary>
		/// 文字を置く.
		/// </summary>
		public void SetText(string message )
		{
			// If either reference is missing, nothing changes, not even the text.
			if (m_text == null || m_image == null)
			{
				return;
			}
			m_text.text = message;

			if( m_textIsFrontObject )
			{
				FrontText( );
			}
			else
			{
				FrontImage( );
			}
		}

		/// <summary>
		/// 文字の前に画像を配置.
		/// </summary>
		private void FrontText()
		{
			int length = m_text.text.Length;
			// Estimated text width; e.g. 3 characters at m_fontSize 20 give 60.
			int fontSize = length * m_fontSize;

			float textPosX = m_text.transform.localPosition.x;
			Vector3 imagePos = m_image.transform.localPosition;

			float offsetX = TextPositionOffset( );

			float imageSizeX = m_image.rectTransform.sizeDelta.x;

			// Image centre = estimated text end plus half the image width minus half a character;
			// e.g. centred text at x 0, 60 wide, with a 40-wide image and m_fontSize 20 gives
			// 60+0+0+20-10 = 70.
			imagePos.x = fontSize + textPosX + offsetX + imageSizeX * 0.5f - m_fontSize * 0.5f;

			m_image.transform.localPosition = imagePos;
		}
		/// <summary>
		/// 画像の後ろに文字を配置.
		/// </summary>
		private void FrontImage( )
		{
			RectTransform rectTrans = m_image.rectTransform;

			float imageSizeX = rectTrans.sizeDelta.x;
			float imagePosX = rectTrans.localPosition.x;
			
			Vector3 textPos = m_text.transform.localPosition;

			// The text goes one full image width right of the image position, plus the alignment
			// offset.
			textPos.x = imageSizeX + imagePosX + TextPositionOffset( );

			m_text.transform.localPosition = textPos;
		}
		/// <summary> 
		/// テキストの位置による移動量を計算.
		/// </summary>
		private float TextPositionOffset( )
		{
			TextAnchor anchor = m_text.alignment;

			float textSize = m_text.rectTransform.sizeDelta.x;

			// Right alignment gives half the text rect width and left gives minus half; centre and
			// any unmatched value give 0.
			switch (anchor)
			{
				case TextAnchor.UpperCenter:
				case TextAnchor.MiddleCenter:
				case TextAnchor.LowerCenter:
					return 0.0f;

				case TextAnchor.UpperRight:
				case TextAnchor.MiddleRight:
				case TextAnchor.LowerRight:
					return textSize * 0.5f;
					
				case TextAnchor.UpperLeft:
				case TextAnchor.MiddleLeft:
				case TextAnchor.LowerLeft:
					return -(textSize * 0.5f);
			}
			return 0.0f;
		}
	}
}
