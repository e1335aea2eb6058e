/*
 * Holds one carousel slot: a web image, the banner data assigned to it, and its index into the
 * controller's banner list. A click is routed by banner type to one of two callbacks that
 * BannerController sets.
 */
using Game.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.HomeParts
{
	public class BannerItem : Game.Common.MyMonoBehaviour
	{
		[SerializeField] private WWWImage m_wwwImage;
		[SerializeField] private LocalizeText m_date;

		private Game.Common.MyMonoBehaviour.Callback m_onClose;

		private System.Action<BannerMasterVO> m_onClickBanner;
		private System.Action<string, Game.Common.MyMonoBehaviour.Callback, Game.Common.MyMonoBehaviour.Callback> m_onClickBannerDirectWebView;

		private BannerMasterVO m_bannerVO;

		/// <summary>
		/// -1 until the controller assigns an index; ReplaceBannerSelectedImage uses this value as
		/// a dot index.
		/// </summary>
		private int m_imageNumber = -1;

		/// <summary>
		/// Needs SetBannerMasterVO first. Banners of type Other pass only their URL to the direct
		/// web-view callback, with null success and error callbacks; every other type passes the
		/// whole banner data.
		/// </summary>
		public void OnClickBanner()
		{
			if (m_bannerVO.GetBannerType() == BannerMasterVO.BannerType.Other)
			{
				SafePerform(m_onClickBannerDirectWebView, m_bannerVO.GetUrl(), null, null);
			}
			else
			{
				SafePerform(m_onClickBanner, m_bannerVO);
			}
		}

		public void SetOnClickBanner(System.Action<BannerMasterVO> callback)
		{
			m_onClickBanner = callback;

		}

		public void SetOnClickBannerDirectWebView(System.Action<string, Game.Common.MyMonoBehaviour.Callback, Game.Common.MyMonoBehaviour.Callback> callback)
		{
			m_onClickBannerDirectWebView = callback;
		}

		public WWWImage GetWWWImage()
		{
			return m_wwwImage;
		}

		public void SetImageNumber(int num)
		{
			m_imageNumber = num;
		}

		public int GetImageNumber()
		{
			return m_imageNumber;
		}

		public void SetBannerMasterVO(BannerMasterVO banner)
		{
			m_bannerVO = banner;
		}

		public void SetEventDate(string dateText)
		{
			this.SetText(m_date, dateText);
		}

		public void SetOnClose(Game.Common.MyMonoBehaviour.Callback callback)
		{
			m_onClose = callback;
		}
	}
}
