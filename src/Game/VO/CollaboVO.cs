/*
 * Presents one collaboration event built from its master, its reward masters, its foodstuff
 * masters and a reaching level, all passed to Initialize. The getters turn master fields into
 * display strings and codes, and they return 0 or an empty string until a collaboration master is
 * set.
 */
using System.Collections.Generic;

namespace Game.VO
{
	public class CollaboVO
	{
		public CollaboVO()
		{
		}

		public CollaboMasterVO CollaboMVO { get; private set; }
		public CollaboRewardMasterVO[] CollaboRewardMVOs { get; private set; }
		public FoodstuffMasterVO[] FoodstuffMVOs { get; private set; }
		public int ReachingLevel { get; private set; }

		public void Initialize(CollaboMasterVO collaboMVO, List<CollaboRewardMasterVO> collaboRewardMVOs, List<FoodstuffMasterVO> foodstuffMVOs, int reachingLevel)
		{
			CollaboMVO = collaboMVO;
			// ToArray copies the lists, so later changes to the caller's lists do not show here;
			// both lists have to be non-null.
			CollaboRewardMVOs = collaboRewardMVOs.ToArray();
			FoodstuffMVOs = foodstuffMVOs.ToArray();
			ReachingLevel = reachingLevel;
		}

		// コードの取得
		public int GetCode()
		{
			return CollaboMVO != null ? CollaboMVO.GetCode() : 0;
		}

		// ショップコードの取得
		public int GetShopCode()
		{
			return CollaboMVO != null ? CollaboMVO.GetShopCode() : 0;
		}

		// お寿司屋さんの名前を取得
		public string GetShopName()
		{
			return (CollaboMVO != null && CollaboMVO.GetShopMaster() != null) ? CollaboMVO.GetShopMaster().GetShopName() : string.Empty;
		}

		// お知らせの取得
		public string GetAnnouncement()
		{
			// Builds the collaboration name followed by "開催中!".
			return CollaboMVO != null ? CollaboMVO.GetCollaboName() + "開催中!" : string.Empty;
		}

		// 月の取得
		private string GetAnnouncementMonth()
		{
			return CollaboMVO != null ? CollaboMVO.GetStartMonth() : string.Empty;
		}

		// 日の取得
		public string GetAnnouncementDay()
		{
			return CollaboMVO != null ? CollaboMVO.GetStartDay() : string.Empty;
		}

		// 期間の取得
		public string GetAnnouncementDate()
		{
			// Builds the start date and time, then "〜", then the end date and time, with a space
			// inside each date and time pair.
			return CollaboMVO != null ? (CollaboMVO.GetStartDate() + " " + CollaboMVO.GetStartTime() + "〜" + CollaboMVO.GetEndDate() + " " + CollaboMVO.GetEndTime()) : string.Empty;
		}

		// 終了日時の取得
		public string GetFinishDate()
		{
			// Converts the end Unix time with Core.Utils.ToLocalTime and formats it as abbreviated
			// month, day and 24-hour time after "〜"; GetFinishDateMD leaves out the time.
			return CollaboMVO != null ? "〜" + Core.Utils.ToLocalTime(CollaboMVO.GetEndUnixTime()).ToString("MMM.dd.HH:mm") : string.Empty;
		}

		// 終了日の取得
		public string GetFinishDateMD()
		{
			return CollaboMVO != null ? "〜" + Core.Utils.ToLocalTime(CollaboMVO.GetEndUnixTime()).ToString("MMM.dd") : string.Empty;
		}

		// 詳細を見るURLの取得
		public string GetDescriptionUrl()
		{
			return CollaboMVO != null ? CollaboMVO.GetDescriptionUrl() : string.Empty;
		}
	}
}
