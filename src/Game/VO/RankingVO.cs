/*
 * Models one row of a score ranking: a player's identity, score, play statistics and selected
 * medals, built from one of several response shapes or filled from local shop progress. Scores
 * change through setters that overwrite, or through UpdateScore overloads that accept only
 * improvements. GetRank and SetRank treat a non-positive score as unranked. Comparison orders rows
 * for sorting, and GetMyIndex finds the player's own row in an array. Country and medal master
 * data are attached afterwards and filtered against fields already in m_data, so country and
 * medals must be set before their masters.
 */
using System;
using System.Collections.Generic;
using Core;

namespace Game.VO
{
    /// <summary>
    /// ランキングＶＯ.
    /// </summary>
    public class RankingVO
    {
        /* enum */

        /// <summary>
        /// カテゴリ
        /// </summary>
        public enum CATEGORY
        {
            WORLD = 1,
            COUNTRY,
            CONSTELLATION,
            /// <summary>
            /// FAVORITE_ANIMAL is pinned to 5, so no member has value 4, and FAVORITE_FOOD and
            /// FRIEND follow as 6 and 7.
            /// </summary>
            FAVORITE_ANIMAL = 5,
            FAVORITE_FOOD,
            FRIEND,
        }

        /* const */

        /* params */

        /// <summary>
        /// 内容データ
        /// </summary>
        private Data m_data;

        /// <summary>
        /// ユーザーかどうか
        /// </summary>
        private bool m_isOwn;

        /// <summary>
        /// フレンドかどうか
        /// </summary>
        private bool m_isFriend;

        /// <summary>
        /// 国内データ
        /// </summary>
        private CountryMasterVO m_countryMaster;

        /// <summary>
        /// メダルデータ
        /// </summary>
        private Dictionary<int, MedalMasterVO> m_medalMasters =
            new Dictionary<int, MedalMasterVO>();

        /// <summary>
        /// ランキング圏外時のランキング
        /// </summary>
        public static int NONE_RANKING = 0;

        /* property */

        /* function */

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RankingVO()
        {
            // Only facebook_id is set here, which gives Comparison's final CompareTo a non-null
            // string to call on; every other field keeps its default.
            m_data.facebook_id = string.Empty;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="fbRanking"></param>
        /// <param name="friend"></param>
        public RankingVO(
            ResponseDataElements.FBRanking fbRanking,
            FriendVO friend,
            int rank = 0)
        {
            // The rank comes from the argument, not from the ranking entry; it defaults to 0,
            // which equals NONE_RANKING.
            m_data.rank = rank;
            m_data.score = fbRanking.score;
            m_data.facebook_id = fbRanking.facebook_id;
            m_data.country = fbRanking.country;
            m_data.movie_url = fbRanking.movie_url;
            m_data.score_updated = fbRanking.score_updated;
            m_data.coin = fbRanking.coin;
            m_data.play_time = fbRanking.play_time;
            m_data.combo_count = fbRanking.combo_count;
            m_data.perfect_count = fbRanking.perfect_count;
            m_data.medals = fbRanking.medals;

            // A null or empty id is normalised to string.Empty, so the final tie-break in
            // Comparison sees a non-null value.
            if (string.IsNullOrEmpty(m_data.facebook_id))
            {
                m_data.facebook_id = string.Empty;
            }

            // Without a friend record, the name comes from the ranking entry and the image is left
            // empty; with one, the friend's name and face image URL are used instead.
            if (friend == null)
            {
                m_data.name = fbRanking.name;
                m_data.user_image = string.Empty;
            }
            else
            {
                m_data.name = friend.GetName();
                m_data.user_image = friend.GetFaceImageUrl();
            }

            // An entry counts as a friend unless the response marks it dummy; m_isOwn stays false
            // until SetUser or SetIsOwn changes it.
            m_isFriend = !fbRanking.dummy;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data"></param>
        public RankingVO(Data data)
        {
            // The struct is stored as given, so facebook_id may be null here, and m_isOwn and
            // m_isFriend both stay false.
            m_data = data;
        }

        /// <summary>
        /// 内容データ型
        /// </summary>
        public struct Data
        {
            public int rank;
            public int score;
            public string facebook_id;
            public int user_id;
            public string name;
            public string user_image;
            public int country;
            public string movie_url;
            public long score_updated;
            public int coin;
            public int combo_count;
            public int perfect_count;
            public MedalVO.Selected[] medals;
            public int fortune_rank;
            public int play_time;
        }

        /// <summary>
        /// レスポンス
        /// </summary>
        public struct Response
        {
            public int myrank;
            public Data[] ranking;
        }

        /* イベントランキング用とプレイヤー情報用を兼ねている
         */
        public RankingVO(ResponseDataElements.ResponseEventFBRankingSelf data)
        {
            // Only score, coin, counts, update time, movie and medals are copied; rank, name,
            // facebook_id, country and play_time keep their defaults, and this constructor marks
            // the row as a friend.
            m_data.score = data.score;
            m_data.coin = data.coin;
            m_data.combo_count = data.combo_count;
            m_data.perfect_count = data.perfect_count;
            m_data.score_updated = data.score_updated;
            m_data.movie_url = data.movie_url;
            m_data.medals = data.medals;
            m_isFriend = true;
        }

        /// <summary>
        /// 自分のランキング確認
        /// </summary>
        /// <param name="ranking"></param>
        /// <returns></returns>
        public static int GetMyIndex(RankingVO[] ranking)
        {
            // Returns the position of the first row whose IsOwn is true, for example 1 for rows
            // [friend, own, friend]. When no row is own it also returns 0, so a result of 0 does
            // not tell "own row first" apart from "no own row".
            int index = 0;
            foreach (var value in ranking)
            {
                if (value.IsOwn()) { return index; }
                ++index;
            }

            return 0;
        }

        /// <summary>
        /// ユーザーセット
        /// </summary>
        /// <param name="user"></param>
        public void SetUser(UserVO user)
        {
            // A null user leaves the row unchanged. Otherwise the identity fields are replaced and
            // the row becomes both own and friend, which Comparison uses to put it ahead of other
            // rows with an equal score.
            if (user == null) { return; }

            m_data.country = user.GetCountry();
            m_data.name = user.GetName();
            m_data.facebook_id = user.GetFacebookId();
            m_data.user_image = user.GetFacebookProfileImage();
            m_isOwn = true;
            m_isFriend = true;
        }

        /// <summary>
        /// 自分かどうかをセット
        /// </summary>
        /// <param name="isOwn"></param>
        public void SetIsOwn(bool isOwn)
        {
            m_isOwn = isOwn;
        }

        /// <summary>
        /// ショップレベル進捗セット
        /// </summary>
        /// <param name="shopLevelProgress"></param>
        public void SetShopLevelProgress(ShopLevelProgressVO shopLevelProgress)
        {
            // Copies the progress's best-run stats. play_time is a float there and the cast
            // truncates it, so 12.9 becomes 12. Country, name and rank are left as they were.
            m_data.score = shopLevelProgress.GetHighScore();
            m_data.movie_url = shopLevelProgress.GetMoviePath();
            m_data.combo_count = shopLevelProgress.GetComboCount();
            m_data.perfect_count = shopLevelProgress.GetPerfectCount();
            m_data.coin = shopLevelProgress.GetCoin();
            m_data.play_time = (int)shopLevelProgress.GetPlayTime();
        }

        /// <summary>
        /// スコアのセット
        /// </summary>
        /// <param name="value"></param>
        public void SetScore(int value)
        {
            m_data.score = value;
        }

        /// <summary>
        /// スコアの更新
        /// </summary>
        /// <param name="value"></param>
        public void UpdateScore(int value)
        {
            // Only a strictly higher score is kept: with a stored 500, a value of 600 replaces it,
            // while 500 or 400 is ignored.
            if (value <= m_data.score) { return; }

            m_data.score = value;
        }

        /// <summary>
        /// スコア、コイン、演出カウントの更新
        /// </summary>
        /// <param name="score"></param>
        /// <param name="coin"></param>
        /// <param name="perfectCount"></param>
        /// <param name="comboCount"></param>
        /// <param name="playTime"></param>
        public void UpdateScore(int score, int coin, int perfectCount, int comboCount, int playTime)
        {
            // All five values are replaced together, and only when the score strictly improves, so
            // coin and counts stay those of the stored best score; an equal score changes nothing.
            if (score <= m_data.score) { return; }

            m_data.score = score;
            m_data.coin = coin;
            m_data.perfect_count = perfectCount;
            m_data.combo_count = comboCount;
            m_data.play_time = playTime;
        }

        /// <summary>
        /// 動画URLのセット
        /// </summary>
        /// <param name="value"></param>
        public void SetMovieUrl(string value)
        {
            m_data.movie_url = value;
        }

        /// <summary>
        /// ショップレベル進捗リストセット
        /// </summary>
        /// <param name="shopLevelProgresses"></param>
        /// <param name="isExtra"></param>
        public void SetShopLevelProgresses(List<ShopLevelProgressVO> shopLevelProgresses, bool isExtra)
        {
            // Score and movie are reset first, so even a null list leaves the row at score 0 with
            // an empty movie URL.
            m_data.score = 0;
            m_data.movie_url = string.Empty;

            if (shopLevelProgresses == null) { return; }

            List<ShopLevelProgressVO> buf = null;
            // Extra mode keeps levels above 40 and normal mode keeps levels 40 and below, so each
            // level falls in exactly one partition.
            if (isExtra)
            {
                buf = shopLevelProgresses.FindAll(a => { return a.GetLevel() > 40; });
            }
            else
            {
                buf = shopLevelProgresses.FindAll(a => { return a.GetLevel() <= 40; });
            }

            if (buf == null) { return; }

            // The row's score is the sum of the kept high scores; for example, 300 + 500 + 500
            // gives 1300.
            foreach (var shopLevelProgress in buf)
            {
                m_data.score += shopLevelProgress.GetHighScore();
            }

            var bufMovie = buf.FindAll(a => { return !string.IsNullOrEmpty(a.GetMoviePath()); });
            if (bufMovie == null) { return; }

            // The movie comes from the highest-scoring progress that has a movie path. The strict
            // comparison keeps the first of equal scores, and a progress whose high score is 0 is
            // never chosen. With scores 300 (movie A), 500 (movie B) and 500 (movie C), the URL is
            // B.
            int hightScore = 0;
            foreach (var shopLevelProgress in bufMovie)
            {
                if (hightScore < shopLevelProgress.GetHighScore())
                {
                    hightScore = shopLevelProgress.GetHighScore();
                    m_data.movie_url = shopLevelProgress.GetMoviePath();
                }
            }
        }

        /// <summary>
        /// 国内ランキングマスターセット
        /// </summary>
        /// <param name="value"></param>
        public void SetCountryMaster(CountryMasterVO value)
        {
            // The master is accepted only if its code matches this row's country, so country must
            // be set by a constructor or SetUser before this call; a mismatch leaves any earlier
            // master in place.
            if (value == null) { return; }
            if (value.GetCode() != GetCountry()) { return; }

            m_countryMaster = value;
        }

        /// <summary>
        /// メダルのセーブデータの設定
        /// </summary>
        /// <param name="values">Values.</param>
        public void SetMedals(Dictionary<int, MedalVO> values)
        {
            if (values == null) { return; }

            // Builds one Selected entry per dictionary key, in enumeration order. position_id is
            // set to the key, and medal_code to the medal's code, or to MedalVO.NONE_CODE when the
            // slot's value is null. An empty dictionary yields an empty array.
            m_data.medals = new MedalVO.Selected[values.Count];
            int index = 0;
            foreach (var value in values)
            {
                m_data.medals[index].position_id = value.Key;
                if (value.Value == null)
                {
                    m_data.medals[index].medal_code = MedalVO.NONE_CODE;
                }
                else
                {
                    m_data.medals[index].medal_code = value.Value.GetCode();
                }

                ++index;
            }
        }

        /// <summary>
        /// ランク数値をセットする.
        /// </summary>
        /// <param name="rank"></param>
        public void SetRank(int rank)
        {
            // The rank is stored only for a positive score; otherwise the method returns and
            // m_data.rank keeps whatever it held.
            if (GetScore() <= 0)
            {
                rank = NONE_RANKING;
                return;
            }

            m_data.rank = rank;
        }

        /// <summary>
        /// ランク数値を取得する.
        /// </summary>
        /// <returns></returns>
        public int GetRank()
        {
            // A score of 0 or less always reads as NONE_RANKING whatever rank is stored, so a rank
            // given to a constructor stays hidden until the score is positive.
            if (GetScore() <= 0)
            {
                return NONE_RANKING;
            }
            return m_data.rank;
        }

        /// <summary>
        /// 名前取得
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            return m_data.name;
        }

        /// <summary>
        /// ユーザー画像のURLを取得する.
        /// </summary>
        /// <returns></returns>
        public string GetUserImage()
        {
            return m_data.user_image;
        }

        /// <summary>
        /// 国コードを取得する
        /// </summary>
        /// <returns></returns>
        public int GetCountry()
        {
            return m_data.country;
        }

        /// <summary>
        /// 動画URLを取得する．
        /// </summary>
        /// <returns></returns>
        public string GetMovieUrl()
        {
            return m_data.movie_url;
        }

        /// <summary>
        /// facebookIDを取得する.
        /// </summary>
        /// <returns></returns>
        public string GetFacebookId()
        {
            return m_data.facebook_id;
        }

        /// <summary>
        /// スコアを取得する
        /// </summary>
        /// <returns></returns>
        public int GetScore()
        {
            return m_data.score;
        }

        /// <summary>
        /// コインを取得する
        /// </summary>
        /// <returns></returns>
        public int GetCoin()
        {
            return m_data.coin;
        }

        /// <summary>
        /// プレイ時間を取得する
        /// </summary>
        /// <returns></returns>
        public int GetPlayTime()
        {
            return m_data.play_time;
        }

        /// <summary>
        /// combo数を取得する
        /// </summary>
        /// <returns></returns>
        public int GetComboCount()
        {
            return m_data.combo_count;
        }

        /// <summary>
        /// パーフェクト数を取得する
        /// </summary>
        /// <returns></returns>
        public int GetPerfectCount()
        {
            return m_data.perfect_count;
        }

        /// <summary>
        /// スコアを更新した時間を取得する
        /// </summary>
        /// <returns></returns>
        public long GetScoreUpdated()
        {
            return m_data.score_updated;
        }

        /// <summary>
        /// ユーザーＩＤを取得する
        /// </summary>
        /// <returns></returns>
        public int GetUserId()
        {
            return m_data.user_id;
        }

        /// <summary>
        /// ユーザーかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsOwn()
        {
            return m_isOwn;
        }

        /// <summary>
        /// ならび比較
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public static int Comparison(RankingVO a, RankingVO b)
        {
            // スコアが違う
            if (a.GetScore() != b.GetScore())
            {
                // Higher score sorts first: a with 500 and b with 300 gives -200, which places a
                // before b.
                return b.GetScore() - a.GetScore();
            }

            // スコアは一緒だが自分のがある
            if (a.IsOwn() != b.IsOwn())
            {
                // On an equal score, the own row sorts ahead of the other.
                if (a.IsOwn()) { return -1; }
                if (b.IsOwn()) { return 1; }
            }

            // スコアは一緒だが更新日が違う
            if (a.GetScoreUpdated() != b.GetScoreUpdated())
            {
                // Next, the earlier update time sorts first, because a smaller score_updated on a
                // gives a negative result.
                return (int)(a.GetScoreUpdated() - b.GetScoreUpdated());
            }

            // それ以外
            return a.GetFacebookId().CompareTo(b.GetFacebookId());
        }

        /// <summary>
        /// 国内ランキング用プレファブパス取得.
        /// </summary>
        /// <returns></returns>
        public string GetCountryPrefabPath()
        {
            // Without an accepted country master, both country getters return string.Empty rather
            // than null.
            if (m_countryMaster == null) { return string.Empty; }
            
            return m_countryMaster.GetPrefabPath(false);
        }

        /// <summary>
        /// 国内ランキング用アセットバンドル名取得.
        /// </summary>
        /// <returns></returns>
        public string GetCountryAssetBundleName()
        {
            if (m_countryMaster == null) { return string.Empty; }

            return m_countryMaster.GetAssetBundleName(false);
        }

        /// <summary>
        /// メダルのＶＯ情報を返す
        /// </summary>
        /// <returns></returns>
        public MedalVO.Selected[] GetMedals()
        {
            return m_data.medals;
        }

        /// <summary>
        /// メダル情報セット
        /// </summary>
        /// <param name="values"></param>
        public void SetMedalMasters(List<MedalMasterVO> values)
        {
            // Clearing first means the dictionary holds only the masters from this call, so a
            // repeated call does not collide with keys added by an earlier one.
            m_medalMasters.Clear();

            foreach (var value in values)
            {
                AddMedalMaster(value);
            }
        }

        /// <summary>
        /// メダル情報を加える
        /// </summary>
        /// <param name="value"></param>
        public void AddMedalMaster(MedalMasterVO value)
        {
            // A master is keyed by the position_id of the medal slot holding its code, so medals
            // must be set before masters. A null master, or a code the player has no slot for, is
            // skipped. Dictionary.Add throws ArgumentException if two masters resolve to the same
            // position.
            if (value == null) { return; }

            var index = GetMedalIndex(value.GetCode());
            if (index == -1) { return; }

            m_medalMasters.Add(index, value);

        }

        /// <summary>
        /// メダル情報を返す
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, MedalMasterVO> GetMedalMasters()
        {
            return m_medalMasters;
        }

        /// <summary>
        /// プレイヤーが持ってるメダルコードのposition_idを返す
        /// </summary> 
        private int GetMedalIndex(int code)
        {
            // Scans slots in array order and returns the position_id of the first slot whose
            // medal_code matches, or -1 when there is no slot array or no match.
            if (m_data.medals == null) { return -1; }

            foreach (var value in m_data.medals)
            {
                if (value.medal_code == code)
                {
                    return value.position_id;
                }
            }

            return -1;
        }

        /// <summary>
        /// ランキングが上昇しているかどうか
        /// </summary>
        /// <param name="rank"></param>
        /// <returns></returns>
        public bool IsRankup(int rank)
        {
            // When rank equals NONE_RANKING, the result is true only if this row currently has a
            // rank. Otherwise it is true when the given rank number is larger than the current
            // one; for example, 10 against a current 3 gives true.
            if (rank == NONE_RANKING)
            {
                return rank != GetRank();
            }

            return rank > GetRank();
        }

        /// <summary>
        /// フレンドかどうか.
        /// </summary>
        /// <returns></returns>
        public bool IsFriend()
        {
            return m_isFriend;
        }
    }
}
