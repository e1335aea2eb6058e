/*
 * Checks the game's stores through the OnPhone base. MasterBuilder reads typed master rows from
 * the template database, optionally filtered by a where clause, and writes them with
 * CreateTableAndRecords. LocalDataBuilder and GamePrefs keep per-device rows, and a coroutine
 * reads CSV masters. Every check writes and then reads back through the same class.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core;
using Game.Model;
using Game.VO;
using Xunit;

namespace Game.Tests
{
	/// <summary>The databases made from the @db_format template, and the CSVs the start reads.</summary>
	public class DatabaseTests : OnPhone
	{
		[Fact]
		public void MastersAreReadFromTheTemplateDatabaseAndWrittenBack()
		{
			MasterBuilder builder = new MasterBuilder();
			builder.Setup();
			StoreMasterVO.Data[] stores = builder.BuildMasters<StoreMasterVO.Data>();
			StoreMasterVO.Data[] overseas = builder.BuildMasters<StoreMasterVO.Data>("client_type = 2");
			Assert.Contains(stores, s => s.product_id == "gem_100" && s.client_type == 1);
			Assert.NotEmpty(overseas);
			Assert.All(overseas, s => Assert.Equal(2, s.client_type));

			// A master update rewrites a table in batches of 100 rows; quotes stay in the text.
			ReviewMasterVO.Data[] reviews = Enumerable.Range(1, 150)
				.Select(i => new ReviewMasterVO.Data { code = i, description = "say \"thanks\" " + i, note = "" }).ToArray();
			// 150 rows make one full batch of 100 and a remainder of 50, so both batch sizes are
			// written. back[149] is the last row of the short batch and still has its quotes.
			builder.CreateTableAndRecords(reviews);
			ReviewMasterVO.Data[] back = builder.BuildMasters<ReviewMasterVO.Data>();
			Assert.Equal(150, back.Length);
			Assert.Equal("say \"thanks\" 150", back[149].description);
		}

		[Fact]
		public void DecimalsAreWrittenAndReadBackOnADeviceWithACommaDecimalSeparator()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			// German formatting writes 18.5 as "18,5", so these round trips pass only if saving
			// and loading agree on the decimal separator whatever the device culture is.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				ShopLevelProgressVO.Data progress = new ShopLevelProgressVO.Data(9, 1) { unique_id = "culture-9-1", play_time = 18.5f };
				LocalDataBuilder.GetInstance().SaveData(progress);
				Assert.Equal(18.5f, LocalDataBuilder.GetInstance().LoadDatas<ShopLevelProgressVO.Data>(new LocalDataBuilder.WherePair("unique_id", "culture-9-1")).Single().play_time);

				MasterBuilder builder = new MasterBuilder();
				builder.Setup();
				builder.CreateTableAndRecords(new[] { new CookwareMasterVO.Data { code = 1, name = "Pan", note = "", cook_time = 2.5 } });
				Assert.Equal(2.5, builder.BuildMasters<CookwareMasterVO.Data>().Single().cook_time);
			}
			finally
			{
				// Restoring the culture in finally keeps German formatting out of later tests on
				// this thread, even when an assert throws.
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void GamePrefsKeepOneRowPerKeyInTheLocalDatabase()
		{
			GamePrefs.SetString("test.name", "Chef Ann");
			GamePrefs.SetString("test.name", "Chef Bob");
			GamePrefs.SetInt("test.count", 3);
			Assert.Equal("Chef Bob", GamePrefs.GetString("test.name"));
			Assert.Equal(3, GamePrefs.GetInt("test.count"));
			Assert.Equal(7, GamePrefs.GetInt("test.missing", 7));
			// Two writes to test.name must leave exactly one row, so SetString replaces the row of
			// an existing key.
			Assert.Single(LocalDataBuilder.GetInstance().LoadDatas<GamePrefs.Data>(new LocalDataBuilder.WherePair("key", "test.name")));
		}

		[Fact]
		public void TheStartReadsTheCsvMastersAndAMissingCsvStillAnswers()
		{
			MasterProxy masters = LoadOriginMasters();
			List<BloodTypeMasterVO.Data> missing = null;
			// Run must report that the callback fired, and the later Empty assert shows that a
			// missing file hands back an empty list, not null.
			Probe.Make().StartCoroutine(new MasterBuilder().ReadCsv<BloodTypeMasterVO.Data>("no_such_master.csv", rows => missing = rows));
			Assert.True(Run(() => missing != null));

			Assert.Equal(new[] { 0, 1, 2, 3, 4 }, masters.GetBloodTypeMastersToList().Select(b => b.GetCode()).OrderBy(c => c));
			Assert.Equal("AB", masters.GetBloodTypeMaster(4).GetName());
			Assert.Equal("Connection error", Utils.GetLocalizationString("COMMON_42_TSUSHINERA"));
			Assert.Empty(missing);
		}
	}
}
