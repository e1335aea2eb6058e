using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Game.View.Common
{
	/// <summary>
	/// 円状ゲージプログレス
	/// </summary>
	public class RadialProgress : Game.Common.MyMonoBehaviour
	{
		/// <summary>
		/// パーセント表示テキスト
		/// </summary>
		[SerializeField] private Text m_text;

		/// <summary>
		/// ゲージ画像
		/// </summary>
		[SerializeField] private Image m_target;

		/// <summary>
		/// デフォ
		/// </summary>
		[SerializeField] private float m_defaultNum = 1.0f;

		/// <summary>
		/// 開始
		/// </summary>
		private void Start()
		{
			// With no explicit target, uses an Image on the same object; if none exists, only the
			// text is updated.
			if (m_target == null)
			{
				m_target = GetComponent<Image>();
			}

			this.SetAmount(m_defaultNum);
		}


        /// <summary>
        /// 更新（パーセント）
        /// </summary>
        /// <param name="value"></param>
        public void UpdateAmount(int value)
        {
            // Percent overload: the converted rate is clamped by SetAmount.
            this.SetAmount(Core.Utils.ToRateFromPercent(value));
        }

        // 更新
		public void UpdateAmount(float value)
		{
			this.SetAmount(value);
		}

        /// <summary>
        /// 量を設定
        /// </summary>
        /// <param name="value"></param>
		private void SetAmount(float value)
		{
			// チェック
			value = Mathf.Clamp(value, 0f, 1f);

            // Truncates, so 0.999 shows 99%.
            Utils.SetText( m_text, ((int)(value * 100)).ToString() + "%");

			if (m_target == null)
			{
				return;
			}

            m_target.fillAmount = value;
		}

        /// <summary>
        /// 色を設定
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(Color color)
        {
            // Unlike SetAmount, has no null check on m_target.
            m_target.color = color;
        }

        /// <summary>
        /// 色を取得
        /// </summary>
        public Color GetColor()
        {
            return m_target.color;
        }
    }
}
