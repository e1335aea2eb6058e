/*
 * Checks Core.Utils' rules as the VOs use them: code padding in asset bundle names, and mail times
 * counted from the current Unix time. The date test changes the process's TZ and clears
 * TimeZoneInfo's cache on both sides, because the local zone is otherwise kept from its first
 * read.
 */
using System;
using Core;
using Game.VO;
using Xunit;

namespace Game.Tests
{
	/// <summary>Core.Utils' padding and time rules, as the VOs use them for asset names and mail times.</summary>
	public class UtilsTests
	{
		[Fact]
		public void AssetNamesPadCodesAndKeepLongOnesWhole()
		{
			// Codes shorter than six digits are zero-padded, so 42 becomes 000042; 1234567 has
			// seven digits and is kept whole.
			Assert.Equal("gallery/medals/medal_000042", new MedalMasterVO(new MedalMasterVO.Data { code = 42 }).GetAssetBundleName());
			Assert.Equal("gallery/medals/medal_1234567", new MedalMasterVO(new MedalMasterVO.Data { code = 1234567 }).GetAssetBundleName());
		}

		[Fact]
		public void MailTimesCountFromNowInUnixSecondsAndShowLocalDates()
		{
			long now = Utils.GetNowUnixTime();
			// Two days and an hour left count as 2, because the part of a day is dropped.
			Assert.Equal(2, new MailVO(new MailVO.Data { expire_time = now + 2 * 86400 + 3600 }).GetLimitDate());
			// 5 h 30 min 10 s shows as 05:30: hours and minutes are zero-padded and the seconds
			// are dropped.
			Assert.Equal("05:30", new MailVO(new MailVO.Data { expire_time = now + 5 * 3600 + 30 * 60 + 10 }).GetLimitHours());

			// 2017-03-31 23:30 UTC is already April 1st in Tokyo.
			MailVO mail = new MailVO(new MailVO.Data { send_at = 1491003000 });
			string tz = Environment.GetEnvironmentVariable("TZ");
			try
			{
				Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
				TimeZoneInfo.ClearCachedData();
				Assert.Equal("2017/04/01", mail.GetSendAt());
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", tz);
				TimeZoneInfo.ClearCachedData();
			}
		}
	}
}
