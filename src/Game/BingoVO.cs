/*
 * Holds one bingo event's payload, its list of BingoSeatVO sheets and an optional banner master,
 * and answers questions about the sheet currently in use. SetBingoSeats has to be called before
 * most methods: it stores the sheets and recomputes the IsFirst flag from whether any sheet has a
 * new index. GetUsingSeat picks the highest-indexed sheet in use, and most food, roulette and
 * reward getters delegate to it. The roulette getters switch to the codes of all sheets once every
 * sheet is complete and none is open.
 */
using Core;
using System.Collections.Generic;

namespace Game
{
	namespace VO
	{
		public class BingoVO
		{
			// コンストラクタ
			public BingoVO(Data data)
			{
				m_data = data;
			}

			public void SetBannerMaster(BannerMasterVO value)
			{
				if (value == null) { return; }
				// Only a banner matching the first banner code is stored; any other value leaves
				// the earlier banner in place.
				if (value.GetCode() != GetBannerCode()) { return; }

				m_bannerMaster = value;
			}

			public void SetBingoSeats(List<BingoSeatVO> values)
			{
				m_bingoSeats = values;

				// SetBingoSeatsが更新された時に、ISFirstの更新
				SetIsFirst(ExistNewIndex());
			}

			public int GetCode() { return m_data.bingo_code; }

			public int GetBannerCode()
			{
				if (m_data.banners == null || m_data.banners.Length <= 0)
				{
					return 0;
				}

				// バナー毎にコードがあるが、必ず１種類のバナーしか表示しないという前提でやってる
				return m_data.banners[0];
			}
			public BingoSeatVO.Data[] GetSeats() { return m_data.seats; }

			public List<BingoSeatVO> GetBingoSeats() { return m_bingoSeats; }

			// 使用中のビンゴシートのうち一番大きい番号のシートを取得
			private BingoSeatVO GetUsingSeat()
			{
				BingoSeatVO targetBingoSeat = null;

				// Starts from the first sheet in list order even if it is not in use, then moves
				// to any in-use sheet with a larger index. Example: sheets 1, 2 and 3 with 1 and 2
				// in use give 2, and with none in use, sheet 1. Only an empty list gives null, and
				// a null list throws.
				foreach (var bingoSeat in m_bingoSeats)
				{
					if (targetBingoSeat == null)
					{
						targetBingoSeat = bingoSeat;
					}

					if (bingoSeat.IsUsing() && bingoSeat.GetIndex() > targetBingoSeat.GetIndex())
					{
						targetBingoSeat = bingoSeat;
					}
				}

				return targetBingoSeat;
			}

			// すべてのビンゴシートから引数のシートを取得
			public BingoSeatVO GetBingoSeat(int index)
			{
				// Returns null when no sheet has that index.
				return m_bingoSeats.Find((bingoSeat) =>
				{
					return bingoSeat.GetIndex() == index;
				});
			}

			// データ更新後、表示すべきシートのIndex取得
			public int GetBingoSeatIndex()
			{
				var preView = GetUsingSeat();
				if (preView == null)
				{
					return 0;
				}

				// まだビンゴシートが揃ってないなら、今使ってるビンゴを返す 
				if (!preView.IsComplete())
				{
					return preView.GetIndex();
				}

				// ビンゴシートが揃ったときは、
				// true な時は　今使ってるビンゴを返す
				// false な時は次のシートを返す
				if (IsFirst())
				{
					return preView.GetIndex();
				}
				else
				{
					// The current sheet is complete and no sheet has a new index, so this moves on
					// to the sheet with the next index. Example: sheet 2 complete, IsFirst false
					// and sheet 3 present give 3; when 2 is the last sheet, 2 is returned.
					var nextSeat = GetBingoSeat(preView.GetIndex() + 1);
					if (nextSeat == null)
					{
						return preView.GetIndex();
					}
					return nextSeat.GetIndex();
				}
			}

			// 次の食べたい食材名 [New]
			public string GetNewFoodName()
			{
				if (m_bingoSeats == null) { return string.Empty; }

				// An empty sheet list makes GetUsingSeat return null, so this returns null; only a
				// null list gives an empty string.
				return GetUsingSeat()?.GetNewFoodName();
			}

			// 次の食べたい食材のURL [New]
			public string GetNewImageUrl()
			{
				if (m_bingoSeats == null) { return string.Empty; }

				return GetUsingSeat()?.GetNewFoodImageUrl();
			}

			// プレビュー配置のビンゴ情報を返す
			public FoodMasterVO GetPreviewFood()
			{
				return GetUsingSeat()?.GetPreviewFood();
			}

			// 料理名
			public string GetPreviewFoodName()
			{
				if (m_bingoSeats == null) { return string.Empty; }

				return GetUsingSeat()?.GetPreviewFoodName();
			}

			// 料理画像
			public string GetPreviewFoodImageUrl()
			{
				if (m_bingoSeats == null) { return string.Empty; }

				return GetUsingSeat()?.GetPreviewFoodImageUrl();
			}

			// 比較用
			private bool m_isFirst = true;

			public bool IsFirst()
			{
				return m_isFirst;
			}

			public void SetIsFirst(bool value)
			{
				m_isFirst = value;
			}

			// NEWIndexがあるか判定
			// true ＝　ある
			// false ＝　NEWINDEXが0もしくは入ってない
			private bool ExistNewIndex()
			{
				if (m_bingoSeats == null) { return false; }

				foreach (var bingoSeat in m_bingoSeats)
				{
					if (bingoSeat.GetNewIndex() != 0)
					{
						return true;
					}
				}
				return false;
			}

			// 引数のシートを取得
			private BingoSeatVO GetSeat(int index)
			{
				if (m_bingoSeats == null) { return null; }
				return m_bingoSeats.Find((bingoSeat) =>
				{
					return bingoSeat.GetIndex() == index;
				});
			}

			//--------------
			// ルーレット用
			//--------------

			// 画像の取得
			public string GetRouletteImageUrl(int code)
			{
				// Searches sheets in list order and returns the image of the first matching food,
				// so a code present on two sheets resolves to the earlier sheet.
				foreach (var bingosheet in m_bingoSeats)
				{
					var food = bingosheet.GetFoodMasterFromCode(code);
					if (food == null) { continue; }
					return food.GetImageUrl();
				}

				return string.Empty;
			}

			// ルーレットで止める位置を返す
			public int GetStopRouletteIndex()
			{
				var codes = GetRouletteCodes();
				if (codes == null) { return 0; }

				// Finds the position of the in-use sheet's new food code in the current roulette
				// list, or -1 from FindIndex when it is absent; GetUsingSeat is evaluated again
				// for every element.
				return codes.FindIndex(bingo =>
				{
					return bingo == GetUsingSeat().GetNewFoodCode();
				});
			}

			// 全シートがコンプリートして運命の宴が無い時は全シートのルーレットリストを返す
			// 他は現在使用しているビンゴシートのルーレットリストを返す
			public List<int> GetRouletteCodes()
			{
				// Example: three complete sheets with none open give their lists joined in sheet
				// order; in every other case only the in-use sheet's own list is returned.
				if (IsComplete() && !ExistOpenIndex())
				{
					List<int> storedRouletteCodes = new List<int>();
					foreach (var bingoSeat in m_bingoSeats)
					{
						storedRouletteCodes.AddRange(bingoSeat.GetRouletteCodes());
					}
					return storedRouletteCodes;
				}
				return GetUsingSeat().GetRouletteCodes();
			}

			// コンプリート判定
			public bool IsComplete()
			{
				// An empty sheet list counts as complete.
				foreach (var bingoSeat in m_bingoSeats)
				{
					if (!bingoSeat.IsComplete())
					{
						// どれか一つでもコンプリートしてないビンゴシートがあれば false
						return false;
					}
				}
				return true;
			}

			// 運命の宴可能確認
			private bool ExistOpenIndex()
			{
				return m_bingoSeats.Exists(bingoSeat => bingoSeat.IsOpen());
			}

			// ビンゴ毎の宝石報酬
			public int GetBingoPrizeGem()
			{
				// Like GetPriceCoin and IsHit below, this reads GetUsingSeat without a null check,
				// so it needs a non-empty sheet list.
				return GetUsingSeat().GetBingoPrizeGem();
			}

			// 増やすマスの値段　
			public int GetPriceCoin()
			{
				return GetUsingSeat().GetPriceCoin();
			}

			// 当たり印
			public bool IsHit()
			{
				return GetUsingSeat().IsHit();
			}

			// バナー URL
			public string GetBannerUrl()
			{
				if (m_bannerMaster == null) { return string.Empty; }
				return m_bannerMaster.GetUrl();
			}

			// バナー画像
			public string GetBannerImageUrl()
			{
				if (m_bannerMaster == null) { return string.Empty; }
				return m_bannerMaster.GetImageUrl();
			}

			// バナー判定
			public bool ExistBanner()
			{
				return m_bannerMaster != null;
			}

			// バナー判定（タイプ）
			public BannerMasterVO.BannerType GetBannerType()
			{
				return m_bannerMaster.GetBannerType();
			}

			public int GetBingoSeatCount()
			{
				return m_bingoSeats.Count;
			}

			/// 何枚目かを取得する
			public int GetNumber(int code)
			{
				// Running 1-based position across the food list of every sheet, in order. Example:
				// if sheet 1 has 4 foods, the third food of sheet 2 is number 7. Returns 0 when
				// the code is not found.
				int currectNumber = 1;
				foreach (var bingoSeat in  m_bingoSeats)
				{
					foreach (var food in bingoSeat.GetFoodMasters())
					{
						if (code == food.GetCode()) { return currectNumber; }
						currectNumber++;
					}
				}

				return 0;
			}

			//-------------------
			// ビンゴマスタデータ
			//-------------------

			// 全ビンゴシートの食材を取得
			public List<FoodMasterVO> GetFoodMasters()
			{
				var foodMasters = new List<FoodMasterVO>();

				if (m_bingoSeats == null)
				{
					return foodMasters;
				}

				foreach (var bingoSeat in m_bingoSeats)
				{
					foodMasters.AddRange(bingoSeat.GetFoodMasters());
				}

				return foodMasters;
			}

			/// <summary>
			/// coin and free_gem are stored but not read anywhere in this class.
			/// </summary>
			public struct Data
			{
				public int bingo_code;
				public int coin; // コイン
				public int free_gem; // 宝石
				public int[] banners;
				public BingoSeatVO.Data[] seats; // ビンゴシートの情報
			}

			private Data m_data;
			private List<BingoSeatVO> m_bingoSeats;
			private BannerMasterVO m_bannerMaster;
		}
	}
}
