/*
 * Wraps one bingo sheet's server state (a Data struct) and, once a matching BingoSeatMasterVO is
 * attached, answers food lookups and builds the list of food codes the roulette may stop on.
 * SetIndex gives the sheet its position within the bingo, which drives GetRouletteIndex and the
 * background prefab path. SetBingoSeatMaster has to come after the marks and new index are in
 * Data, because it builds the roulette list at that moment and nothing rebuilds it later. Most
 * master-backed getters return an empty string, 0 or null while no master is set, but
 * GetFoodMasters, GetFoodMaster and GetBingoPrizeGem call the master directly and need it set.
 */
using System.Collections.Generic;

namespace Game
{
	namespace VO
	{
		public class BingoSeatVO
		{
			// コンストラクタ
			public BingoSeatVO(Data data)
			{
				m_data = data;
			}

			// 何番目のシートか
			public void SetIndex(int value) { m_index = value; }
			public int GetIndex() { return m_index; }

			// タイプ別シートマスター
			public void SetBingoSeatMaster(BingoSeatMasterVO value)
			{
				if (value == null) { return; }
				// A master whose code differs from seat_code is ignored, so any earlier master and
				// roulette list stay in place.
				if (value.GetCode() != GetCode()) { return; }

				m_bingoSeatMaster = value;

				CreateRouletteCodes();
			}

			// タイプ別シートコード
			public int GetCode() { return m_data.seat_code; }

			// マーク配置（入ってる数字を該当箇所でマークしていく）
			public int[] GetMarkedIndexes() { return m_data.marked_indexes; }

			// その場所にマークあるかどうか
			public bool IsMarked(int index)
			{
				// A null marked_indexes means no marks, as in ExistMarkedIndex.
				var markedIndexes = GetMarkedIndexes();
				if (markedIndexes == null) { return false; }
				foreach (var markedIndex in markedIndexes)
				{
					if (index == markedIndex)
					{
						return true;
					}
				}

				return false;
			}

			// 予約配置
			public int[] GetWaitingIndexes() { return m_data.waiting_indexes; }

			// NEW配置
			public int GetNewIndex() { return m_data.new_index; }

			// 運命の宴配置
			public int GetOpenIndex() { return m_data.open_index; }

			// プレビュー配置
			public int GetPreviewIndex()
			{
				// プレビュー配置
				if (this.GetNewIndex() == 0)
				{
					// NEW配置が無い時はラスト配置を返す
					return m_data.last_index;
				}

				return GetNewIndex();
			}

			// ルーレット配置（現在そのビンゴシートを止めるべきindex）
			public int GetRouletteIndex()
			{
				// Offsets the new position by 16 for each preceding sheet: sheet index 3 with
				// new_index 5 gives 5 + 2 * 16 = 37, and with no new index the result is just the
				// offset.
				return GetNewIndex() + (GetIndex() - 1) * 16;
			}

			// 貼ったビンゴラインのインデックス内容
			public int[] GetBingoLines() { return m_data.bingo_lines; }

			// ビンゴシートを使い始めているか
			public bool IsUsing()
			{
				// A sheet counts as in use when either new_index or last_index is non-zero,
				// following GetPreviewIndex.
				return GetPreviewIndex() != 0;
			}

			// ビンゴシートを開き始めているか
			public bool IsOpen()
			{
				return GetOpenIndex() != 0;
			}

			//----------
			// マーカー
			//----------

			// マークが一つでもあるか
			public bool ExistMarkedIndex()
			{
				var marked_indexes = GetMarkedIndexes();
				if (marked_indexes == null)
				{
					return false;
				}

				return marked_indexes.Length > 0;
			}

			//-------------
			// ビンゴパレス
			//-------------

			// シートの名前 New
			public string GetNewFoodName()
			{
				if (m_bingoSeatMaster == null)
				{
					return string.Empty;
				}

				var foodMaster = m_bingoSeatMaster.GetFoodMaster(GetNewIndex());
				if (foodMaster == null)
				{
					return string.Empty;
				}

				return foodMaster.GetName();
			}

			// シートのコード New
			public int GetNewFoodCode()
			{
				if (m_bingoSeatMaster == null)
				{
					return 0;
				}

				var foodMaster = m_bingoSeatMaster.GetFoodMaster(GetNewIndex());
				if (foodMaster == null)
				{
					return 0;
				}

				return foodMaster.GetCode();
			}

			// シートの画像 New
			public string GetNewFoodImageUrl()
			{
				return GetFoodImageUrl(GetNewIndex());
			}

			// シートの画像
			public string GetFoodImageUrl(int index)
			{
				if (m_bingoSeatMaster == null)
				{
					return string.Empty;
				}

				var foodMaster = m_bingoSeatMaster.GetFoodMaster(index);
				if (foodMaster == null)
				{
					return string.Empty;
				}

				return foodMaster.GetImageUrl();
			}

			// シートのプレビュー配置の食材情報を取得
			public FoodMasterVO GetPreviewFood()
			{
				if (m_bingoSeatMaster == null)
				{
					return null;
				}
				return m_bingoSeatMaster.GetFoodMaster(GetPreviewIndex());
			}

			// シートのプレビュー配置の名前
			public string GetPreviewFoodName()
			{
				if (m_bingoSeatMaster == null)
				{
					return string.Empty;
				}

				var foodMaster = m_bingoSeatMaster.GetFoodMaster(GetPreviewIndex());
				if (foodMaster == null)
				{
					return string.Empty;
				}

				return foodMaster.GetName();
			}

			// シートのプレビュー配置の画像
			public string GetPreviewFoodImageUrl()
			{
				if (m_bingoSeatMaster == null)
				{
					return string.Empty;
				}

				var foodMaster = m_bingoSeatMaster.GetFoodMaster(GetPreviewIndex());
				if (foodMaster == null)
				{
					return string.Empty;
				}

				return foodMaster.GetImageUrl();
			}

			// 食材情報を複数取得
			public List<FoodMasterVO> GetFoodMasters()
			{
				return m_bingoSeatMaster.GetFoodMasters();
			}

			// 食材情報を取得
			public FoodMasterVO GetFoodMaster(int index)
			{
				return m_bingoSeatMaster.GetFoodMaster(index);
			}

			//--------------
			// ルーレット用
			//--------------

			// m_rouletteCodesを作成
			private void CreateRouletteCodes()
			{
				// Cleared first so that setting a master again does not append duplicate codes.
				m_rouletteCodes.Clear();

				// 基本的に食材リストを元に止める食材番号のリストを作成
				int baseIndex = 1;
				// Food positions are 1-based and follow the master's list order, so the nth food
				// is checked against mark n.
				foreach (var food in GetFoodMasters())
				{
					// 貼れている食材は止めないようにスキップ
					if (food.IsHit() && IsMarked(baseIndex) && baseIndex != GetNewIndex())
					{
						// Skipped foods still advance the position. Example: foods A, B, C with B
						// hit, position 2 marked and new_index 1 give the codes of A and C; with
						// new_index 2, B stays in.
						baseIndex++;
						continue;
					}
					m_rouletteCodes.Add(food.GetCode());

					baseIndex++;
				}
			}

			// 止める食材番号リストを取得
			public List<int> GetRouletteCodes()
			{
				// Returns the live list rather than a copy, and it stays empty until a matching
				// master has been set.
				return m_rouletteCodes;
			}

			// 背景プレハブのパス
			public string GetSeatBgPrefabPath()
			{
				return "Prefab/Bingo/SeatBg_" + Core.Utils.ZeroPadding(GetIndex(), 2);
			}

			// コンプリート判定
			public bool IsComplete()
			{
				var indexes = GetMarkedIndexes();
				if (indexes == null) { return false; }
				if (m_bingoSeatMaster == null) { return false; }
				// Compares counts only, not which positions are marked: 16 marks against 16 foods
				// counts as complete.
				return indexes.Length >= m_bingoSeatMaster.GetFoodCount();
			}

			public FoodMasterVO GetFoodMasterFromCode(int code)
			{
				if (m_bingoSeatMaster == null) { return null; }

				// Returns the first food with that code, or null when none matches.
				return m_bingoSeatMaster.GetFoodMasters().Find((food) =>
				{
					return food.GetCode() == code;
				});
			}

			// ビンゴマスの一つ様の宝石報酬
			public int GetPrizeGem()
			{
				if (m_bingoSeatMaster == null) { return 0; }
				return m_bingoSeatMaster.GetPrizeGem();
			}

			// ビンゴ宝石報酬
			public int GetBingoPrizeGem()
			{
				// ビンゴラインの数に応じて報酬は増える
				return GetBingoLines().Length * m_bingoSeatMaster.GetPrizeGem();
			}

			// 開放コイン(0ならコイン表示無し)
			public int GetPriceCoin()
			{
				if (m_bingoSeatMaster == null) { return 0; }
				return m_bingoSeatMaster.GetPriceCoin();
			}

			public bool IsHit()
			{
				return m_data.hit_flag;
			}

			// ラスト配置を設定
			public void SetLastIndex(int value)
			{
				// m_data is a struct held by value, so this changes only this object's copy;
				// last_index is what GetPreviewIndex falls back to when new_index is 0.
				m_data.last_index = value;
			}

			/// <summary>
			/// Server payload for one sheet; the index fields are 1-based positions, and 0 means
			/// unset, as GetPreviewIndex, IsUsing and IsOpen read them.
			/// </summary>
			public struct Data
			{
				public int seat_code; // タイプ別シートコード
				public int[] marked_indexes; // マーク配置
				public int last_index; // ラスト配置
				public int new_index; // ニュー配置
				public int open_index; // 運命の宴配置
				public int[] waiting_indexes; // 予約配置
				public int[] bingo_lines; // 貼ったビンゴラインのインデックス内容
				public bool hit_flag; // 当たり印
			}

			private Data m_data;
			private BingoSeatMasterVO m_bingoSeatMaster;
			private int m_index;
			/// <summary>
			/// Food codes the roulette may stop on, filled by CreateRouletteCodes.
			/// </summary>
			private List<int> m_rouletteCodes = new List<int>();
		}
	}
}
