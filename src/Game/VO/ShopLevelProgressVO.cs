/*
 * Keeps progress on one shop level: the stats of the highest-scoring run, running maxima and a
 * minimum play time across runs, a movie path and a unique id. Update(CookingRecordVO, bool)
 * merges a finished run. The max and min trackers move for every accepted run, while the best-run
 * fields are replaced only when the run's score beats the stored one. Star thresholds and star
 * counting are delegated to an IShopLevelMasterVO attached with SetMasterVO, and the star getters
 * return 0 without it.
 */
using Core;

namespace Game.VO
{
    /// <summary>
    /// ショップレベル進捗ＶＯ.
    /// </summary>
    public class ShopLevelProgressVO
    {
        /* enum */

        /* const */

        /* params */

        /// <summary>
        /// 内容データ
        /// </summary>
        private Data m_data;

        /// <summary>
        /// ショップレベルマスタVO
        /// </summary>
        private IShopLevelMasterVO m_masterVO;

        /* property */

        /* function */

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data"></param>
        public ShopLevelProgressVO(Data data = default(Data))
        {
            // default(Data) leaves every field zero or null, including min_play_time 0, which
            // GetMinPlayTime reads as unset; the Data(shopCode, level) constructor sets it to
            // float.MaxValue instead.
            Update(data);
        }

        /// <summary>
        /// 内容データクローン
        /// </summary>
        /// <returns></returns>
        public Data GetData()
        {
            // Data is a struct, so the caller gets a copy and changing it does not affect this
            // object; Update(Data) writes a whole struct back.
            return m_data;
        }

        /// <summary>
        /// ユニークID取得
        /// </summary>
        /// <returns></returns>
        public string GetUniqueId()
        {
            return m_data.unique_id;
        }

        /// <summary>
        /// ショップレベルマスタＶＯセット
        /// </summary>
        /// <param name="value"></param>
        public void SetMasterVO(IShopLevelMasterVO value)
        {
            m_masterVO = value;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="data"></param>
        public void Update(Data data)
        {
            // Replaces every field at once, including the max and min trackers and the movie path.
            m_data = data;
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="record"></param>
        /// <param name="isExtra"></param>
        public void Update(CookingRecordVO record, bool isExtra)
        {
            if (record == null) { return; }
            // A run that is not cleared is ignored in normal mode but still counted in extra mode.
            if (!record.IsClear() && !isExtra) { return; }

            // The trackers update before the score check, so a run that does not beat the high
            // score can still raise max coin, combo, perfect count or play time, or lower the
            // minimum play time. Max coin reads GetProfit, whereas the best-run coin below reads
            // GetCoin.
            UpdateMaxCoin(record.GetProfit());
            UpdateMaxComboCount(record.GetMaxCombo());
            UpdateMaxPerfectCount(record.GetPerfectCount());
            UpdateMaxPlayTime(record.GetPlayTime());
            UpdateMinPlayTime(record.GetPlayTime());

            int score = record.GetResultScore();
            // Extra mode compares the extra result score in place of the normal result score.
            if (isExtra) { score = record.GetExtraResultScore(); }

            // Only a strictly higher score replaces the best run. With a stored 800, a run scoring
            // 900 overwrites score, stars, coin, play time and counts, while 800 or 700 leaves
            // them. movie_path is not set here.
            if (score <= GetHighScore()) { return; }

            m_data.score = score;
            m_data.star_num = record.GetStarNum();
            m_data.coin = record.GetCoin();
            m_data.combo_count = record.GetMaxCombo();
            m_data.play_time = record.GetPlayTime();
            m_data.perfect_count = record.GetPerfectCount();
            m_data.excellent_count = record.GetExelentCount();
            m_data.great_count = record.GetGreatCount();
        }

        /// <summary>
        /// 内容データ型
        /// </summary>
        public struct Data
        {
            public string unique_id;		// ユニークID(ショップコードとレベル)
            public int shop_code;           // ショップコード
            public int level;               // レベル
            public int score;          // スコア
            public int coin;			// コイン
            public float play_time;      // プレイ時間
            public int combo_count;     // コンボ数
            public int perfect_count;   // Perfect回数
            public int excellent_count; // Excellent回数
            public int great_count;     // Great回数
            public string movie_path;   // 動画パス
            public int star_num;        // 獲得星数
            /// <summary>
            /// The max and min fields track extremes across all accepted runs, independent of which
            /// run holds the high score.
            /// </summary>
            public int max_coin;
            public float max_play_time;
            public float min_play_time;
            public int max_combo_count;
            public int max_perfect_count;

            public Data(
                int shopCode,
                int level)
            {
                this.shop_code = shopCode;
                this.level = level;
                this.score = 0;
                this.coin = 0;
                this.play_time = 0f;
                this.combo_count = 0;
                this.perfect_count = 0;
                this.excellent_count = 0;
                this.great_count = 0;
                this.movie_path = string.Empty;
                this.star_num = 0;
                this.max_coin = 0;
                this.max_play_time = 0f;
                // Starting at float.MaxValue lets any play time below it become the minimum on the
                // first update.
                this.min_play_time = float.MaxValue;
                this.max_combo_count = 0;
                this.max_perfect_count = 0;
                // unique_id concatenates Utils.ZeroPadding of the shop code and Utils.ZeroPadding
                // of the level, each called with 2.
                this.unique_id = Utils.ZeroPadding(shopCode, 2) + Utils.ZeroPadding(level, 2);
            }
        }

        /// <summary>
        /// ショップコードを取得
        /// </summary>
        /// <returns></returns>
        public int GetShopCode()
        {
            return m_data.shop_code;
        }

        /// <summary>
        /// レベルを取得
        /// </summary>
        /// <returns></returns>
        public int GetLevel()
        {
            return m_data.level;
        }

        /// <summary>
        /// ハイスコアを取得
        /// </summary>
        /// <returns></returns>
        public int GetHighScore()
        {
            return m_data.score;
        }

        /// <summary>
        /// コインを取得
        /// </summary>
        /// <returns></returns>
        public int GetCoin()
        {
            return m_data.coin;
        }

        /// <summary>
        /// コンボカウントを取得
        /// </summary>
        /// <returns></returns>
        public int GetComboCount()
        {
            return m_data.combo_count;
        }

        /// <summary>
        /// パーフェクトカウントを取得
        /// </summary>
        /// <returns></returns>
        public int GetPerfectCount()
        {
            return m_data.perfect_count;
        }

        /// <summary>
        /// エクセレントカウントを取得
        /// </summary>
        /// <returns></returns>
        public int GetExcellentCount()
        {
            return m_data.excellent_count;
        }

        /// <summary>
        /// グレートカウントを取得
        /// </summary>
        /// <returns></returns>
        public int GetGreatCount()
        {
            return m_data.great_count;
        }

        /// <summary>
        /// プレイ時間を取得
        /// </summary>
        /// <returns></returns>
        public float GetPlayTime()
        {
            return m_data.play_time;
        }

        /// <summary>
        /// 最大コイン取得
        /// </summary>
        /// <returns></returns>
        public int GetMaxCoin()
        {
            return m_data.max_coin;
        }

        /// <summary>
        /// 最大コンボ数取得
        /// </summary>
        /// <returns></returns>
        public int GetMaxComboCount()
        {
            return m_data.max_combo_count;
        }

        /// <summary>
        /// 最大パーフェクト回数取得
        /// </summary>
        /// <returns></returns>
        public int GetMaxPerfectCount()
        {
            return m_data.max_perfect_count;
        }

        /// <summary>
        /// 最大プレイ時間取得
        /// </summary>
        /// <returns></returns>
        public float GetMaxPlayTime()
        {
            return m_data.max_play_time;
        }

        /// <summary>
        /// 最小プレイ時間取得
        /// </summary>
        /// <returns></returns>
        public float GetMinPlayTime()
        {
            // A stored 0 is treated as unset and reported as float.MaxValue, so data from
            // default(Data) behaves like the Data constructor's starting value, and the next
            // UpdateMinPlayTime takes the run's time. A minimum of 0 therefore also reads back as
            // float.MaxValue.
            if (m_data.min_play_time == 0f)
            {
                return float.MaxValue;
            }

            return m_data.min_play_time;
        }

        /// <summary>
        /// 最大コイン更新
        /// </summary>
        /// <param name="value"></param>
        private void UpdateMaxCoin(int value)
        {
            // Only a strictly larger value is stored; an equal value leaves the field as is.
            if (value <= GetMaxCoin()) { return; }

            m_data.max_coin = value;
        }

        /// <summary>
        /// 最大コンボ数更新
        /// </summary>
        /// <param name="value"></param>
        private void UpdateMaxComboCount(int value)
        {
            if (value <= GetMaxComboCount()) { return; }

            m_data.max_combo_count = value;
        }

        /// <summary>
        /// 最大パーフェクト回数更新
        /// </summary>
        /// <param name="value"></param>
        private void UpdateMaxPerfectCount(int value)
        {
            if (value <= GetMaxPerfectCount()) { return; }

            m_data.max_perfect_count = value;
        }

        /// <summary>
        /// 最大プレイ時間更新
        /// </summary>
        /// <param name="value"></param>
        private void UpdateMaxPlayTime(float value)
        {
            // Play time follows the same strict-greater rule as the integer maxima.
            if (value <= GetMaxPlayTime()) { return; }

            m_data.max_play_time = value;
        }

        /// <summary>
        /// 最小プレイ時間更新
        /// </summary>
        /// <param name="value"></param>
        private void UpdateMinPlayTime(float value)
        {
            // Compares against GetMinPlayTime rather than the raw field, so with a stored 0 a run
            // of 35.2 is taken, because 35.2 < float.MaxValue.
            if (value >= GetMinPlayTime()) { return; }

            m_data.min_play_time = value;
        }

        /// <summary>
        /// 動画パスの上書き
        /// </summary>
        /// <param name="value"></param>
        public void SetMoviePath(string value)
        {
            // Apart from Update(Data), only this setter writes movie_path; Update(CookingRecordVO,
            // bool) leaves it untouched.
            m_data.movie_path = value;
        }

        /// <summary>
        /// 動画パスの取得
        /// </summary>
        /// <returns></returns>
        public string GetMoviePath()
        {
            return m_data.movie_path;
        }
        
        /// <summary>
        /// クリアした星の数を取得
        /// </summary>
        /// <returns></returns>
        public int GetClearStarNum()
        {
            // star_num changes only when a run beats the high score, and it then takes that
            // record's star count.
            return m_data.star_num;
        }

        /// <summary>
        /// スコアから星の数を計算する.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int CalculateStarNum(int value)
        {
            // Returns 0 when no master is attached; otherwise the master decides the star count
            // for the given score.
            if (m_masterVO == null) { return 0; }

            return m_masterVO.CalculateStarNum(value);
        }

        /// <summary>
        /// 星 1 の獲得スコア獲得.
        /// </summary>
        /// <returns></returns>
        public int GetEarningsStar1()
        {
            // Like the other star thresholds, this reads 0 without a master.
            if (m_masterVO == null) { return 0; }

            return m_masterVO.GetEarningsStar1();
        }

        /// <summary>
        /// 星 2 の獲得スコア獲得.
        /// </summary>
        /// <returns></returns>
        public int GetEarningsStar2()
        {
            if (m_masterVO == null) { return 0; }

            return m_masterVO.GetEarningsStar2();
        }

        /// <summary>
        /// 星 3 の獲得スコア獲得.
        /// </summary>
        /// <returns></returns>
        public int GetEarningsStar3()
        {
            if (m_masterVO == null) { return 0; }

            return m_masterVO.GetEarningsStar3();
        }

        /// <summary>
        /// クリアしているかどうかの取得.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsClear(int value)
        {
            // This overload has no master check, so SetMasterVO must have been called first; the
            // master's IsOverEarningsStar1 decides the result for the given score.
            return m_masterVO.IsOverEarningsStar1(value);
        }

        /// <summary>
        /// クリアしているかどうかの取得.
        /// </summary>
        /// <returns></returns>
        public bool IsClear()
        {
            // This overload uses the stored star count instead, so a level counts as cleared once
            // star_num is nonzero.
            return GetClearStarNum() != 0;
        }
    }
}
