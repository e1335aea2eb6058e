/*
 * Detail popup for a notice banner. A caller builds it, passes the banner to SetBannerMaster,
 * fills the fields with SetDetailBanner and then calls Open. The title, event period, description
 * and image are each drawn from the banner, with different title formats for event and
 * collaboration banners. Tapping the image passes the banner URL to the registered action. Closing
 * plays a sound, starts the close animation and runs the close callback.
 */
using Core;
using Game.Common;
using Game.VO;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.View.HomeParts
{
	/// <summary>
	/// お知らせ詳細.
	/// </summary>
	public class DetailBanner : BasePopup
	{
	#region Properties

		private const string PREFAB_NAME = "Prefab/HomeUI/DetailBanner";

		[SerializeField]
		private Button m_detailImageButton;

		[SerializeField]
		private LocalizeText m_title;

		[SerializeField]
		private LocalizeText m_eventDate;

		[SerializeField]
		private LocalizeText m_descriptionText;

		private BannerMasterVO m_banner;

		private Action<string> m_onClickBanner;

		private Callback m_onClose;

		/// <summary>
		/// 月の表記を文字列リソースより取得.
		/// </summary>
		private string[] m_eventDateKey =
		{
			"EVENT_189_JAN0_2",
			"EVENT_190_FEB0_2",
			"EVENT_191_MAR0_2",
			"EVENT_192_APR0_2",
			"EVENT_193_MAY0_2",
			"EVENT_194_JUN0_2",
			"EVENT_195_JUL0_2",
			"EVENT_196_AUG0_2",
			"EVENT_197_SEP0_2",
			"EVENT_198_OCT0_2",
			"EVENT_199_NOV0_2",
			"EVENT_200_DEC0_2"
		};

		/// <summary>
		/// 開催日時に使用する文字列リソース.
		/// </summary>
		private string m_titleEventTextKey = "EVENT_28_0RANKINGUIBENTO";

		private string m_titleCollaboTextKey = "MAILTITLE_24_KORABOIBENTOKAISAI";

		private string m_eventDateTextKey = "EVENT_188_KAISAIKIKAN01";

	#endregion	// Properties

	#region Methods

		/// <summary>
		/// 開く.
		/// </summary>
		public void Open()
		{
			PlayOpenAnimation();
		}

		/// <summary>
		/// モジュール化.
		/// </summary>
		public static GameObject Build()
		{
			return BasePopup.Build( DetailBanner.PREFAB_NAME, new Param( true, false ) );
		}

		/// <summary>
		/// 閉じた後に実行する処理作成.
		/// </summary>
		public void SetOnClose( Callback callback )
		{
			// A null callback is ignored and any earlier callback stays in place.
			if ( callback == null )
			{
				return;
			}
			m_onClose = callback;
		}

		/// <summary>
		/// 画像をタップした時に実行する処理をセットする.
		/// </summary>
		public void SetOnClickDetailBanner( Action<string> callback )
		{
			m_onClickBanner = callback;
		}

		/// <summary>
		/// 画像をタップしたら、リンク先に飛ばす.
		/// </summary>
		public void OnClickbanner()
		{
			// Relies on SetBannerMaster having run. A banner with no URL does nothing here, and
			// its button component has also been disabled.
			if ( string.IsNullOrEmpty( this.m_banner.GetUrl() ) )
			{
				return;
			}
			SafePerform( m_onClickBanner, this.m_banner.GetUrl() );
		}

		/// <summary>
		/// バナー情報管理クラス.
		/// </summary>
		public void SetBannerMaster( BannerMasterVO banner )
		{
			if ( banner == null )
			{
				return;
			}

			this.m_banner = banner;

			if ( string.IsNullOrEmpty( this.m_banner.GetUrl() ) )
			{
				// Only the Button component is disabled; the image itself stays visible.
				this.m_detailImageButton.enabled = false;
			}
		}

		/// <summary>
		/// 詳細バナーの各項目にデータをセットする.
		/// </summary>
		public void SetDetailBanner()
		{
			// Each step reads m_banner, so a non-null banner must be set first.
			SetTitle();
			SetEventDate();
			SetDescriptionText();
			SetImage();
		}

		/// <summary>
		/// バナー詳細のタイトルのタイトルをセット.
		/// </summary>
		private void SetTitle()
		{
			if ( ! m_banner.IsExistBannerInfo() )
			{
				return;
			}

			// Event banners put the localized shop name into the localized template. Collabo
			// banners append the localized suffix to the raw shop name, which is not localized.
			// Other banners leave the title text unchanged.
			switch ( m_banner.GetBannerType() )
			{
				case Game.VO.BannerMasterVO.BannerType.Event:
					string template = Utils.GetLocalizationString( m_titleEventTextKey );
					string str = string.Format( template, Utils.GetLocalizationString( m_banner.GetEventShopName() ) );
					SetText( m_title, str );
					break;
				case Game.VO.BannerMasterVO.BannerType.Collabo:
					string collaboTemplate = Utils.GetLocalizationString( m_titleCollaboTextKey );
					string collaboStr = m_banner.GetEventShopName() + collaboTemplate;
					SetText( m_title, collaboStr );
					break;
				case Game.VO.BannerMasterVO.BannerType.Other:
					// 何もしない.
					break;
			}
		}

		/// <summary>
		/// バナー詳細のイベント期間をセット.
		/// </summary>
		private void SetEventDate()
		{
			if ( ! m_banner.IsExistBannerInfo() )
			{
				// Banners with no info hide the event period line completely.
				m_eventDate.gameObject.SetActive( false );
				return;
			}

			string template = Utils.GetLocalizationString( m_eventDateTextKey );

			// The month string is parsed and 1 is subtracted, so month 1 uses the first key and 12
			// the last. Each month template is filled with the day and with the time prefixed by a
			// space.
			int startMonth = int.Parse( m_banner.GetEventStartMonth() );
			string start = Utils.GetLocalizationString( m_eventDateKey[startMonth - 1 ] );
			start = string.Format( start, m_banner.GetEventStartDay(), " " + m_banner.GetEventStartTime() );

			int endMonth = int.Parse( m_banner.GetEventEndMonth() );
			string end = Utils.GetLocalizationString( m_eventDateKey[endMonth - 1] );
			end = string.Format( end, m_banner.GetEventEndDay(), " " + m_banner.GetEventEndTime() );

			// The period template takes the formatted start and end texts in that order.
			string str = string.Format( template, start, end );
			SetText( m_eventDate, str );
		}

		/// <summary>
		/// バナー詳細の説明テキストをセット.
		/// </summary>
		private void SetDescriptionText()
		{
			// An empty description leaves the text already in the prefab.
			if ( string.IsNullOrEmpty( m_banner.GetDescription() ) )
			{
				return;
			}

			SetText( m_descriptionText, m_banner.GetDescription() );
		}

		/// <summary>
		/// バナー詳細の画像をセット.
		/// </summary>
		private void SetImage()
		{
			if ( ! m_banner.IsExistBannerInfo() )
			{
				m_detailImageButton.gameObject.SetActive( false );
				return;
			}

			// With no description URL the prefab image stays. Otherwise the image is fetched
			// through the WWWImage on the button.
			if ( string.IsNullOrEmpty( m_banner.GetDescriptionUrl() ) )
			{
				return;
			}

			WWWImage wwwImage = MyMonoBehaviour.GetComponent<WWWImage>( m_detailImageButton );
			wwwImage.SetImageUrl( m_banner.GetDescriptionUrl() );
		}

		/// <summary>
		/// 閉じた時に呼ばれる処理.
		/// </summary>
		public void OnClose()
		{
			PlaySe( SoundManager.Se.Tap );
			StartCloseAnimation();

			// The close callback runs as soon as the close animation starts, without waiting for
			// it to end.
			SafePerform( m_onClose );
		}

	#endregion	// Methods
	}
}
