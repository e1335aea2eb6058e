/*
 * Fills one row of a ranking list from a RankingVO: the name, the rank, the score in either the
 * normal or the extra slot, coins or play time, combo and perfect counts, medals, a country or
 * friend icon and a player image. SetIsShopLevel and SetIsExtra have to be called before
 * SetRanking, because SetRanking reads both flags to choose which widgets to show. Prefabs load
 * asynchronously, and each load callback checks the code it was started for against m_countryCode
 * or m_medalCodes. A row that has since been set to another entry destroys any result that no
 * longer matches. When the own entry has ranked up, the row first shows the previous rank,
 * StartAnimation later enables the Animator, and ChangeRank switches the text to the current rank.
 */
using UnityEngine;

namespace Game.View.RankingParts
{
    public class RankingItem : Game.Common.MyMonoBehaviour
    {
        [SerializeField]
        UnityEngine.UI.Text m_rank;


        [SerializeField]
        Transform m_rankBg;


        [SerializeField]
        UnityEngine.UI.Text m_name;


        [SerializeField]
        GameObject m_item;


        [SerializeField]
        UnityEngine.UI.Text m_score;


        [SerializeField]
        UnityEngine.UI.Text m_noScoreText;


        [SerializeField]
        GameObject m_extraItem;


        [SerializeField]
        UnityEngine.UI.Text m_extraScoreText;


        [SerializeField]
        UnityEngine.UI.Text m_extraNoScoreText;


        [SerializeField]
        WWWImage m_playerImage;


        [SerializeField]
        Transform m_country;


        [SerializeField]
        UnityEngine.UI.Button m_replayButton;


        [SerializeField]
        GameObject m_replayIcon;


        [SerializeField]
        GameObject m_trophiesParent;


        [SerializeField]
        System.Collections.Generic.List<GameObject> m_trophyParents;


        [SerializeField]
        GameObject m_iconsParent;


        [SerializeField]
        UnityEngine.UI.Text m_coinText;


        [SerializeField]
        UnityEngine.UI.Text m_comboText;


        [SerializeField]
        UnityEngine.UI.Text m_perfectText;


        [SerializeField]
        GameObject m_playerIcon;


        [SerializeField]
        GameObject m_countryIcon;
    

        [SerializeField]
        GameObject m_countryIconParent;


        [SerializeField]
        GameObject m_playTimeParent;


        [SerializeField]
        UnityEngine.UI.Text m_playTimeText;


        [SerializeField]
        GameObject m_rankingItem;

        /// <summary>
        /// Medal objects that LoadedMedal accepted; the next SetMedals destroys them before loading
        /// new ones.
        /// </summary>
        System.Collections.Generic.List<GameObject> m_medals = new System.Collections.Generic.List<GameObject>();

        VO.RankingVO m_ranking;

        /// <summary>
        /// Country code of the most recent SetImages call, or -1 before the first one; country load
        /// callbacks compare against it to drop stale results.
        /// </summary>
        int m_countryCode = -1;

        /// <summary>
        /// Medal codes requested by the latest SetMedals; a loaded medal whose code is not in this
        /// list is destroyed.
        /// </summary>
        System.Collections.Generic.List<int> m_medalCodes = new System.Collections.Generic.List<int>();

        Animator m_rankupAnimator;

        bool m_isExtra = false;

        bool m_isShopLevel = false;

        /// <summary>
        /// Set when the row was drawn with the previous rank and a rank-up animation is still
        /// pending; StartAnimation consumes it.
        /// </summary>
        bool m_existAnimation = false;

        /// <summary>
        /// Ranks from 1 up to this value are drawn with a background prefab instead of digits.
        /// </summary>
        static readonly int RANK_MAX = 3;

        /// <summary>
        /// preRank is -1 when there is no previous rank; a null ranking returns early and leaves
        /// the row as it was.
        /// </summary>
        public void SetRanking(VO.RankingVO ranking, int preRank = -1)
        {
            if (ranking == null) {
                return;
            }

            // 値代入
            m_ranking = ranking;

            // 初期化
            Core.UnityUtils.RemoveAllChildren(m_rankBg);
            // Children are cleared first so that a reused row does not keep the rank background or
            // country icons of its previous entry.
            Core.UnityUtils.RemoveAllChildren(m_country);
            Core.UnityUtils.RemoveAllChildren(m_countryIconParent);

            // インスペクター設定値
            SetText(m_name, ranking.GetName());
            // Shop-level rows show the icon group and hide the trophies; all other rows do the
            // reverse.
            SetActive(m_iconsParent, m_isShopLevel);
            SetActive(m_trophiesParent, !m_isShopLevel);

            SetScore(m_ranking.GetScore(), m_isExtra);
            SetMovie(m_ranking.GetMovieUrl());
            // Re-applies the stored extra flag so that the active state of m_item and m_extraItem
            // matches the score slots set just above.
            SetIsExtra(m_isExtra);
            SetMedals();
            SetCoins(m_isExtra);
            SetText(m_comboText, m_ranking.GetComboCount());
            SetText(m_perfectText, m_ranking.GetPerfectCount());

            // アニメーション
            m_rankupAnimator = GetComponent<Animator>();
            // The Animator stays disabled until StartAnimation, so the rank-up animation does not
            // play on its own.
            SetEnable(m_rankupAnimator, false);

            // 画像
            StartCoroutine(SetImages(ranking));
            // Example: for the own entry with preRank 8, if IsRankup(8) holds the row shows 8 and
            // marks the animation as pending. The preRank != -1 test keeps the default argument
            // from ever starting an animation.
            if (ranking.IsOwn() && m_ranking.IsRankup(preRank) && preRank != -1) {
                m_existAnimation = true;
                SetRank(preRank);
            } else {
                m_existAnimation = false;
                SetRank(m_ranking.GetRank());
            }
            
            SetTutorialTag(ranking.IsOwn());
        }
        
        /// <summary>
        /// Only the player's own row gets tutorial tags, one on the normal score text and one on
        /// the no-score text.
        /// </summary>
        public void SetTutorialTag(bool isOwn){
            if (isOwn == false)
            {
                return;
            }
            
            Game.Lib.GameUtils.CreateTutorialTag(m_score.transform, 13, 62.0f, 0);
            Game.Lib.GameUtils.CreateTutorialTag(m_noScoreText.transform, 13, 62.0f, 0);
        }

        public void SetIsShopLevel(bool value)
        {
            m_isShopLevel = value;
        }

        /// <summary>
        /// m_item is always made active, while m_extraItem is active only in extra mode.
        /// </summary>
        public void SetIsExtra(bool value)
        {
            m_isExtra = value;

            SetActive(m_item, true);
            SetActive(m_extraItem, m_isExtra);            
        }

        /// <summary>
        /// Toggles between the friend icon and the country icon, waits one frame, and then loads
        /// the country prefab. Friend rows load it under m_country and all others under
        /// m_countryIconParent. After another frame, friend rows also request the player image.
        /// </summary>
        System.Collections.IEnumerator SetImages(VO.RankingVO ranking)
        {
            // 国アイコンorフレンドアイコン
            SetActive(m_playerIcon, ranking.IsFriend());
            SetActive(m_countryIcon, ranking.IsFriend() == false);

            yield return null;
            
            // 国アイコンorフレンドアイコン
            if (ranking.IsFriend())
            {
                DebugAssert(ranking.GetName() + "" + ranking.IsFriend());
                m_countryCode = ranking.GetCountry();
                LoadPrefab(
                    (GameObject go) =>
                    {
                        if (ranking == null) {
                            Destroy(go);
                            return;
                        }
                        
                        // Example: if this row is set again for an entry in another country before
                        // the load finishes, m_countryCode has changed and this old object is
                        // destroyed.
                        if (m_countryCode != ranking.GetCountry()) {
                            Destroy(go);
                            return;
                        }

                        SetLocalPosition(go, Vector3.zero);
                        SetLocalScale(go, Vector3.one);
                    },
                    ranking.GetCountryPrefabPath(),
                    ranking.GetCountryAssetBundleName(),
                    m_country,
                    false,
                    true);
            }
            else
            {
                m_countryCode = ranking.GetCountry();
                LoadPrefab(
                    (GameObject go) =>
                    {
                        if (ranking == null) {
                            Destroy(go);
                            return;
                        }
                        
                        if (m_countryCode != ranking.GetCountry()) {
                            Destroy(go);
                            return;
                        }

                        SetLocalPosition(go, Vector3.zero);
                        SetLocalScale(go, Vector3.one);
                    },
                    ranking.GetCountryPrefabPath(),
                    ranking.GetCountryAssetBundleName(),
                    m_countryIconParent,
                    false,
                    true);
            }

            yield return null;

            // プレイヤー画像
            if (ranking.IsFriend())
            {
                SetPlayerImage(ranking.GetUserImage());                                
            }
        }

        void OnReplay()
        {
            Core.SoundManager.getInstance.PlaySe(Core.SoundManager.Se.Tap, null, false);
            // The path is "/videos/" followed by the last segment of the movie URL, e.g. a URL
            // ending in "/abc" opens "/videos/abc".
            Everyplay.ShowWithPath(
                "/videos/" + ParseUrl(m_ranking.GetMovieUrl()));
        }

        string ParseUrl(string url)
        {
            // Splits on '/' and keeps the last element. A URL without '/' returns unchanged, and a
            // URL ending in '/' gives an empty string.
            string[] strs = url.Split(new char[]{'/'});
            // 配列解放アサート            
            if (strs == null) {
                return string.Empty;
            }

            return strs[strs.Length - 1];
        }

        string GetRankBgPrefabPath(int rank) {
            // Built from the "Prefab/Ranking/" folder, "Rank_Bg_" and the rank passed through
            // Core.Utils.ZeroPadding with width 2.
            return GetPrefabPath() + "Rank_Bg_" + Core.Utils.ZeroPadding(rank, 2);
        }

        string GetPrefabPath() {
            return "Prefab/Ranking/";
        }

        /// <summary>
        /// Both the normal and the extra slot are written on every call, so the slot for the other
        /// mode is always blanked.
        /// </summary>
        void SetScore(int score, bool isExtra)
        {
            SetScoreText(score, isExtra);
            SetExtraScoreText(score, isExtra);
        }

        void SetScoreText(int score, bool isExtra)
        {
            if (isExtra)
            {
                SetText(m_score, string.Empty);
                SetText(m_noScoreText, string.Empty);
                return;
            }

            // A score of zero or below shows the dash placeholder in the no-score text and leaves
            // the number empty.
            if (score <= 0)
            {
                SetText(m_score, string.Empty);
                SetText(m_noScoreText, "-------");
                return;
            }

            SetText(m_score, score);
            SetText(m_noScoreText, string.Empty);
        }

        void SetExtraScoreText(int score, bool isExtra)
        {
            if (isExtra == false)
            {
                SetText(m_extraScoreText, string.Empty);
                SetText(m_extraNoScoreText, string.Empty);
                return;
            }

            if (score <= 0)
            {
                SetText(m_extraScoreText, string.Empty);
                SetText(m_extraNoScoreText, "----");
                return;
            }

            SetText(m_extraScoreText, score);
            SetText(m_extraNoScoreText, string.Empty);
        }

        void SetRank(int rank)
        {
            // The unranked value is tested before the top-rank range, so it always shows dashes.
            if (rank == VO.RankingVO.NONE_RANKING)
            {
                Core.Utils.SetText(m_rank, "----");
                return;
            }

            // Example: rank 2 clears the text and loads the rank 2 background, while rank 4 skips
            // this branch and prints "4".
            if (rank <= RANK_MAX)
            {
                Core.Utils.SetText(m_rank, string.Empty);
                SetPrefab(GetRankBgPrefabPath(rank), m_rankBg, false);
                return;
            }


            Core.Utils.SetText(m_rank, rank);
        }

        /// <summary>
        /// Does nothing if the URL is null or empty or no WWWImage is assigned.
        /// </summary>
        void SetPlayerImage(string url)
        {
            if(string.IsNullOrEmpty(url))
            {
                return;
            }

            if(m_playerImage == null)
            {
                return;
            }

            Debug.Log(url);

            m_playerImage.SetImageUrl(url);
        }

        void SetMovie(string url)
        {
            // The replay button and its icon are shown only when a movie URL exists; the listener
            // is attached either way.
            SetActive(m_replayButton, string.IsNullOrEmpty(url) == false);
            SetActive(m_replayIcon, string.IsNullOrEmpty(url) == false);
            SetButtonListener(m_replayButton, OnReplay);
        }

        void SetCoins(bool isExtra)
        {
            // 値アサート
            if (m_ranking == null)
            {
                return;
            }


            // Normal rows show the coin count and hide play time. Extra rows blank the coins and
            // show the formatted play time.
            if (isExtra == false)
            {
                SetText(m_coinText, m_ranking.GetCoin());
                SetActive(m_playTimeParent, false);
                return;
            }

            SetText(m_coinText, string.Empty);
            SetActive(m_playTimeParent, true);
            SetText(m_playTimeText, Core.Utils.GetPlayTimeString(m_ranking.GetPlayTime()));
        }

        /// <summary>
        /// Walks the trophy slots in order and looks up key index+1 in the medal dictionary, so
        /// slot 0 takes medal 1 and so on. Slots with no entry stay empty. Example: with three
        /// slots and keys {1, 3}, slots 0 and 2 get medals.
        /// </summary>
        void SetMedals()
        {
            Core.UnityUtils.DestroyAll(m_medals);

            // The list is refilled below, so callbacks from an earlier call that requested other
            // codes will be rejected in LoadedMedal.
            m_medalCodes.Clear();
            
            System.Collections.Generic.Dictionary<int, VO.MedalMasterVO> medalMasters =
                m_ranking.GetMedalMasters();

            // 配列解放アサート
            if (medalMasters == null) {
                return;
            }

            int i = 0;
            foreach (GameObject parent in m_trophyParents)
            {
                VO.MedalMasterVO medalMaster = null;
                medalMasters.TryGetValue(i + 1, out medalMaster);

                if (medalMaster == null)
                {
                    i ++;
                    continue;
                }

                // The code is recorded before the asynchronous load starts so that LoadedMedal
                // will accept its result.
                m_medalCodes.Add(medalMaster.GetCode());

                LoadPrefab(
                    (GameObject go) => {
                        LoadedMedal(medalMaster.GetCode(), go);
                    },
                    medalMaster.GetPrefabPath(),
                    medalMaster.GetAssetBundleName(),
                    parent,
                    false,
                    false);
                i ++;
            }
        }

        void LoadedMedal(int medalCode, GameObject go)
        {
            // 値アサート
            if (m_ranking == null)
            {
                Destroy(go);
                return;
            }
            
            // The code is no longer wanted because SetMedals has run again since this load began.
            if (m_medalCodes.Contains(medalCode) == false)
            {
                Destroy(go);
                return;
            }

            SetLocalPosition(go, Vector3.zero);

            m_medals.Add(go);
        }

        public void StartAnimation()
        {
            // Runs at most once per SetRanking, because the flag is cleared before the Animator is
            // enabled.
            if (m_existAnimation == false) {
                return;
            }

            m_existAnimation = false;
            
            SetEnable(m_rankupAnimator, true);
        }

        void OnFinishAnimation()
        {

        }

        void ChangeRank()
        {
            // Replaces the previous rank shown for a rank-up with the entry's current rank.
            SetRank(m_ranking.GetRank());
        }
    }
}
