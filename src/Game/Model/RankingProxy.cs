/*
 * Fetches ranking lists from the server, turns each record into a RankingVO with country and medal
 * master data attached, and caches the results for later reads. General rankings from
 * RequestRanking are kept in the parallel lists m_rankingParams and m_rankings, and m_rankingParam
 * marks the one GetRanking returns; on a failed request the cached list for the same parameters is
 * served instead. Shop-level friend rankings keep one normal and one event list, each holding the
 * player's own entry, which UpdateShopLevelFriendRanking and UpdateShopLevelFriendRankingMovie
 * edit in place after a play. Friend lists get the player's entry appended and are then sorted and
 * numbered by CalculateRanking. RequestRankingInfo separately loads and wraps the ranking info.
 */
using Game.Common;
using Game.Lib;
using Game.VO;
using static Game.VO.ResponseDataElements;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Game.Model
{
    public class RankingProxy : BaseProxy
    {
        /// <summary>
        /// Parallel caches: the parameters at index i describe the list at index i of m_rankings.
        /// RequestRanking removes and adds entries in both lists together, so they keep the same
        /// length.
        /// </summary>
        private List<RankingParamVO> m_rankingParams = new List<RankingParamVO>();
        private List<List<RankingVO>> m_rankings = new List<List<RankingVO>>();

        /// <summary>
        /// The parameters of the last successful RequestRanking, or of the cached list picked by
        /// its error fallback; GetRanking looks its list up by this value.
        /// </summary>
        private RankingParamVO m_rankingParam;

        /// <summary>
        /// Last successful normal and event shop-level friend rankings with their parameters;
        /// ClearShopLevelFriendRanking nulls all four, and the Get methods check the normal pair
        /// before the event pair.
        /// </summary>
        private ShopLevelRankingParamVO m_shopLevelRankingParam;
        private List<RankingVO> m_shopLevelFriendRanking;
        private List<RankingVO> m_shopLevelEventFriendRanking;
        private ShopLevelRankingParamVO m_shopLevelEventRankingParam;

        /// <summary>
        /// The player's own entries; after a successful request each is the same object appended to
        /// its list, so updating it and re-sorting moves the player within that list.
        /// </summary>
        private RankingVO m_myShopLevelFriendRanking;
        private RankingVO m_myShopLevelEventFriendRanking;

        private RankingInfoVO m_rankingInfo;

        public RankingProxy()
        {
        }

        // ランキング
        public void RequestRanking(RankingParamVO rankingParam, Action<List<RankingVO>> complete)
        {
            // A null parameter returns without calling complete, so the caller gets no answer at
            // all.
            if (rankingParam == null)
            {
                return;
            }

            string url = GetRankingUrl(rankingParam);
            Hashtable datas = GetRequestRankingDatas(rankingParam);

            onComplete callback = (byte[] bytes) =>
            {
                List<RankingVO> newRanking = null;

                // The clone becomes both the current parameter and the cache key, so later edits
                // the caller makes to rankingParam do not change the cached key.
                m_rankingParam = rankingParam.Clone();

                // Friend rankings come as raw friend records; the player's own entry is taken from
                // the server's self record for events, and built locally from the player's shop
                // progress otherwise.
                if (rankingParam.IsFriend())
                {
                    // フレンドランキング
                    RankingVO self = null;
                    FBRanking[] friends = null;

                    if (rankingParam.IsEvent())
                    {
                        // イベントフレンドランキング
                        ResponseEventFBRanking response = ParseVO<ResponseEventFBRanking>(bytes);

                        self = CreateMyRanking(response.self);

                        friends = response.friends;
                    }
                    else
                    {
                        // 制覇度フレンドランキング
                        ResponseFBRanking response = ParseVO<ResponseFBRanking>(bytes);

                        self = CreateMyRanking(rankingParam);

                        friends = response.friends;
                    }

                    // The friends plus the player are sorted and given ranks 1..n here; the normal
                    // ranking below keeps the server's order and gets no ranks assigned.
                    newRanking = CreateFriendRanking(friends);
                    newRanking.Add(self);
                    CalculateRanking(newRanking);
                }
                else
                {
                    // 通常ランキング
                    RankingVO.Response response = ParseVO<RankingVO.Response>(bytes);

                    newRanking = CreateRanking(response.ranking);
                }

                // Any older list for matching parameters is dropped first, so the cache holds at
                // most one list per parameter set and the newest sits at the end.
                int index = m_rankingParams.FindIndex(a => a.IsMatch(rankingParam));

                if (index >= 0)
                {
                    m_rankingParams.RemoveAt(index);
                    m_rankings.RemoveAt(index);
                }

                m_rankingParams.Add(m_rankingParam);
                m_rankings.Add(newRanking);

                SafePerform(complete, newRanking);
            };

            // On failure, a cached list for the same parameters is served and made current; with
            // none cached, complete gets null and m_rankingParam is left unchanged.
            onError errorCallback = (UnityWebRequest www) =>
            {
                int index = m_rankingParams.FindIndex(a => a.IsMatch(rankingParam));

                if (index == -1)
                {
                    SafePerform(complete, null);
                    return;
                }

                m_rankingParam = m_rankingParams[index];

                SafePerform(complete, m_rankings[index]);
            };

            Load(url, datas, callback, errorCallback);
        }

        public List<RankingVO> GetRanking()
        {
            // Returns null while no cached list matches the current parameters.
            int index = m_rankingParams.FindIndex(a => a.IsMatch(m_rankingParam));

            if (index == -1)
            {
                return null;
            }

            return m_rankings[index];
        }

        public RankingParamVO GetRankingParam()
        {
            // Lazily creates default parameters so callers always get an object; that default is
            // not put into the cache.
            if (m_rankingParam == null)
            {
                m_rankingParam = new RankingParamVO();
            }

            return m_rankingParam;
        }

        // ランキング情報
        public void RequestRankingInfo(Definitions.Callback callback)
        {
            string url = "/api/ranking/info";

            onComplete doneCallback = bytes =>
            {
                // The shop and event arrays come back as raw data; each is wrapped into VOs and
                // stored back on the info object, and a null array is skipped.
                RankingInfoVO.Data data = ParseVO<RankingInfoVO.Data>(bytes);

                m_rankingInfo = new RankingInfoVO(data);

                // shops
                RankingInfoShopVO.Data[] shopDatas = m_rankingInfo.GetShops();

                if (shopDatas != null)
                {
                    List<RankingInfoShopVO> list = new List<RankingInfoShopVO>();

                    foreach (RankingInfoShopVO.Data shopData in shopDatas)
                    {
                        RankingInfoShopVO vo = new RankingInfoShopVO(shopData);
                        list.Add(vo);
                    }

                    m_rankingInfo.SetRankingInfoShops(list);
                }

                // events
                RankingInfoEventVO.Data[] eventDatas = m_rankingInfo.GetEvents();

                if (eventDatas != null)
                {
                    List<RankingInfoEventVO> list = new List<RankingInfoEventVO>();

                    foreach (RankingInfoEventVO.Data eventData in eventDatas)
                    {
                        RankingInfoEventVO vo = new RankingInfoEventVO(eventData);
                        list.Add(vo);
                    }

                    m_rankingInfo.SetRankingInfoEvents(list);
                }

                SafePerform(callback);
            };

            onError errorCallback = (UnityWebRequest www) =>
            {
                // The error path clears the info and still calls back, so callers tell success
                // from failure by GetRankingInfo returning null.
                m_rankingInfo = null;
                SafePerform(callback);
            };

            Load(url, doneCallback, errorCallback);
        }

        public RankingInfoVO GetRankingInfo()
        {
            return m_rankingInfo;
        }

        private string GetRankingUrl(RankingParamVO rankingParam)
        {
            // Chooses the endpoint from the friend, event, code and extra flags. For example, a
            // friend, non-event request with code 0 and extra set gives
            // /api/ranking/friends/extra_all, while code 5 without extra gives
            // /api/ranking/friends/shop. Event friend requests ignore the extra flag.
            if (rankingParam.IsFriend())
            {
                if (rankingParam.IsEvent())
                {
                    return "/api/ranking/friends/event";
                }
                else if (rankingParam.GetCode() == 0)
                {
                    if (rankingParam.IsExtra())
                    {
                        return "/api/ranking/friends/extra_all";
                    }

                    return "/api/ranking/friends/all";
                }
                else
                {
                    if (rankingParam.IsExtra())
                    {
                        return "/api/ranking/friends/extra_level";
                    }

                    return "/api/ranking/friends/shop";
                }
            }
            else
            {
                if (rankingParam.IsEvent())
                {
                    return "/api/event_ranking";
                }
                else
                {
                    return "/api/ranking";
                }
            }
        }

        private Hashtable GetRequestRankingDatas(RankingParamVO rankingParam)
        {
            Hashtable result = new Hashtable();

            // Friend requests send event_code for events, or shop_code only when the code is
            // non-zero, plus level 1 when extra is set; code 0 sends no code at all. For example,
            // code 7 with extra gives {shop_code: 7, level: 1, friends: ...}.
            if (rankingParam.IsFriend())
            {
                if (rankingParam.IsEvent())
                {
                    result["event_code"] = rankingParam.GetCode();
                }
                else if (rankingParam.GetCode() != 0)
                {
                    result["shop_code"] = rankingParam.GetCode();

                    if (rankingParam.IsExtra())
                    {
                        result["level"] = 1;
                    }
                }

                // Every friend request carries the friend id string from the user proxy.
                result["friends"] = GetUserProxy().GetFriendFacebookIdsToString();
            }
            else
            {
                if (rankingParam.IsEvent())
                {

                    result["event_code"] = rankingParam.GetCode();
                }
                else
                {
                    result["shop_code"] = rankingParam.GetCode();
                    result["shop_level_type"] = rankingParam.GetShopLevelType();
                }

                // Non-friend requests always add ranking_type and target after the event or shop
                // fields.
                result["ranking_type"] = rankingParam.GetRankingType();
                result["target"] = rankingParam.GetTarget();
            }

            return result;
        }

        private List<RankingVO> CreateRanking(RankingVO.Data[] datas)
        {
            List<RankingVO> result = new List<RankingVO>();

            int userId = GetUserProxy().GetUser().GetId();

            // A null record array yields an empty list, not null.
            if (datas == null)
            {
                return result;
            }

            foreach (RankingVO.Data data in datas)
            {
                RankingVO ranking = new RankingVO(data);

                // 自分のデータかどうか
                if (userId == ranking.GetUserId())
                {
                    ranking.SetIsOwn(true);
                }

                AttachMaster(ranking);

                result.Add(ranking);
            }

            return result;
        }

        private void AttachMaster(RankingVO ranking)
        {
            if (ranking == null)
            {
                return;
            }

            // The country master is looked up from the entry's country value.
            ranking.SetCountryMaster(GetMasterProxy().GetCountryMaster(ranking.GetCountry()));

            // 名誉メダル
            List<MedalMasterVO> masters = new List<MedalMasterVO>();

            // Medal masters are added in the same order as the selected medals, each fetched as a
            // trophy master of the MEDAL type and cast to MedalMasterVO. With no medals, the entry
            // gets an empty list rather than null.
            MedalVO.Selected[] medals = ranking.GetMedals();

            if (medals != null)
            {
                foreach (MedalVO.Selected medal in medals)
                {
                    int medalCode = medal.medal_code;
                    masters.Add((MedalMasterVO)GetMasterProxy().GetTrophyMaster((int)TrophyVO.ETrophyType.MEDAL, medalCode));
                }
            }

            ranking.SetMedalMasters(masters);
        }

        private RankingVO CreateMyRanking(RankingParamVO value)
        {
            if (value == null)
            {
                return null;
            }

            RankingVO result = new RankingVO();

            result.SetUser(GetUserProxy().GetUser());

            // Code 0 hands over the player's progress for all shops, and any other code only that
            // shop's progress.
            if (value.GetCode() == 0)
            {
                result.SetShopLevelProgresses(GetUserProxy().GetShopLevelProgresses(), value.IsExtra());
            }
            else
            {
                result.SetShopLevelProgresses(GetUserProxy().GetShopLevelProgresses(value.GetCode()), value.IsExtra());
            }

            result.SetMedals(GalleryProxy.GetInstance.GetSelectedMedals());

            AttachMaster(result);

            return result;
        }

        // ランキング
        public List<RankingVO> GetShopLevelFriendRankingOffline(ShopLevelRankingParamVO param)
        {
            // 直前のパラメータと比較
            if (m_shopLevelRankingParam != null && m_shopLevelRankingParam.IsMatch(param))
            {
                return m_shopLevelFriendRanking;
            }
            else if (m_shopLevelEventRankingParam != null && m_shopLevelEventRankingParam.IsMatch(param))
            {
                return m_shopLevelEventFriendRanking;
            }

            // 未通信のときは自分だけ
            m_myShopLevelFriendRanking = CreateMyRankingVO(param.GetCode(), param.GetShopLevel(), param.IsExtra());

            List<RankingVO> result = new List<RankingVO>();

            if (m_myShopLevelFriendRanking != null)
            {
                result.Add(m_myShopLevelFriendRanking);
            }

            return result;
        }

        public void RequestShopLevelFriendRanking(ShopLevelRankingParamVO param, Action<List<RankingVO>> complete)
        {
            // Both the offline check and a failed request fall back to
            // GetShopLevelFriendRankingOffline, so complete always gets a cached, own-only or
            // empty list.
            onError errorCallback = (UnityWebRequest www) =>
            {
                List<RankingVO> result = GetShopLevelFriendRankingOffline(param);

                SafePerform(complete, result);
            };

            // オフライン中は通信できない
            if (!Core.UnityUtils.IsOnline())
            {
                errorCallback(null);
                return;
            }


            bool isEvent = param.IsEvent();

            string url = GetFriendRankingUrl(param.IsExtra(), isEvent);

            // イベントとid種別違う
            Hashtable datas = new Hashtable();

            // Events are identified by event_code and shops by shop_code; level and the friend id
            // string are sent either way.
            if (isEvent)
            {
                datas.Add("event_code", param.GetCode());
            }
            else
            {
                datas.Add("shop_code", param.GetCode());
            }

            datas.Add("level", param.GetShopLevel());
            datas.Add("friends", GetUserProxy().GetFriendFacebookIdsToString());

            onComplete callback = bytes =>
            {
                FBRanking[] rankingDatas = null;

                // イベントとレスポンス違う
                if (isEvent)
                {
                    // Each branch stores only its own parameter clone, so normal and event results
                    // are cached side by side.
                    m_shopLevelEventRankingParam = param.Clone();

                    ResponseEventFBRanking responseEvent = ParseVO<ResponseEventFBRanking>(bytes);

                    rankingDatas = responseEvent.friends;

                    // For events the player's entry comes from the server's self record.
                    m_myShopLevelEventFriendRanking = CreateMyRanking(responseEvent.self);

                    m_shopLevelEventFriendRanking = CreateFriendRanking(rankingDatas);

                    if (m_myShopLevelEventFriendRanking != null)
                    {
                        m_shopLevelEventFriendRanking.Add(m_myShopLevelEventFriendRanking);
                    }

                    CalculateRanking(m_shopLevelEventFriendRanking);

                    SafePerform(complete, m_shopLevelEventFriendRanking);
                }
                else
                {
                    // This assignment must come before CreateMyRankingVO() below, which builds the
                    // player's entry from m_shopLevelRankingParam.
                    m_shopLevelRankingParam = param.Clone();

                    ResponseFBRanking responseFB = ParseVO<ResponseFBRanking>(bytes);

                    rankingDatas = responseFB.friends;

                    m_myShopLevelFriendRanking = CreateMyRankingVO();

                    m_shopLevelFriendRanking = CreateFriendRanking(rankingDatas);

                    if (m_myShopLevelFriendRanking != null)
                    {
                        m_shopLevelFriendRanking.Add(m_myShopLevelFriendRanking);
                    }

                    CalculateRanking(m_shopLevelFriendRanking);

                    SafePerform(complete, m_shopLevelFriendRanking);
                }
            };

            Load(url, datas, callback, errorCallback);
        }

        
        /// <summary>
        /// Builds the player's own entry from local progress. An extra level looks up progress at
        /// level + 40, so level 3 with isExtra looks up 43. It returns null when no progress
        /// exists, and callers then leave the own entry out of their lists.
        /// </summary>
        public RankingVO CreateMyRankingVO(int shopCode, int level, bool isExtra)
        {
            UserProxy userProxy = GetUserProxy();

            ShopLevelProgressVO shopLevel = userProxy.GetShopLevelProgress(shopCode, level + ( isExtra ? 40 : 0 ) );

            if (shopLevel == null)
            {
                return null;
            }

            RankingVO result = new RankingVO();

            result.SetUser(userProxy.GetUser());

            result.SetShopLevelProgress(shopLevel);
            result.SetIsOwn(true); // 自分は自分

            result.SetCountryMaster(GetMasterProxy().GetCountryMaster(result.GetCountry()));

            result.SetMedals(GalleryProxy.GetInstance.GetSelectedMedals());

            return result;
        }

        //自分で持ってるデータのパラメータから作りたい時用
        public RankingVO CreateMyRankingVO()
        {
            // Returns null until a normal shop-level friend request has succeeded.
            if (m_shopLevelRankingParam == null)
            {
                return null;
            }
            else
            {
                return CreateMyRankingVO(m_shopLevelRankingParam.GetCode(), m_shopLevelRankingParam.GetShopLevel(), m_shopLevelRankingParam.IsExtra());
            }
        }

        /// <summary>
        /// Builds the player's entry from the server's self record, then adds the current user and
        /// the master data.
        /// </summary>
        private RankingVO CreateMyRanking(ResponseEventFBRankingSelf self)
        {
            RankingVO result = new RankingVO(self);
            result.SetUser(GetUserProxy().GetUser());

            AttachMaster(result);

            return result;
        }

        private List<RankingVO> CreateFriendRanking(FBRanking[] friends)
        {
            List<RankingVO> result = new List<RankingVO>();

            if (friends == null)
            {
                return result;
            }

            foreach (FBRanking friend in friends)
            {
                // Each record is paired with the local friend object found by its id.
                RankingVO ranking = new RankingVO(friend, GetUserProxy().GetFriend(friend.facebook_id));

                AttachMaster(ranking);

                result.Add(ranking);
            }

            return result;
        }

        private string GetFriendRankingUrl(bool isExtra, bool isEvent)
        {
            // The extra flag takes precedence over the event flag.
            if (isExtra)
            {
                return "/api/ranking/friends/extra_level";
            }
            else
            {
                if (isEvent)
                {
                    return "/api/ranking/friends/event_level";
                }
                else
                {
                    return "/api/ranking/friends/level";
                }
            }
        }

        private void CalculateRanking(List<RankingVO> rankings)
        {
            if (rankings == null)
            {
                return;
            }

            // Ranks follow list position after sorting with RankingVO.Comparison, so equal entries
            // still get distinct ranks; three entries become 1, 2 and 3. A null list is left
            // alone.
            rankings.Sort(RankingVO.Comparison);

            int rank = 1;
            foreach (RankingVO ranking in rankings)
            {
                ranking.SetRank(rank);
                ++rank;
            }
        }

        public void UpdateShopLevelFriendRanking(int score, int profit, int perfectCount, int maxComboCount, bool isEvent, float playTime)
        {
            //バグ防止
            int playTimeInt = (int)playTime;

            // イベント用
            if (isEvent)
            {
                if (m_myShopLevelEventFriendRanking != null)
                {
                    m_myShopLevelEventFriendRanking.UpdateScore(score, profit, perfectCount, maxComboCount, playTimeInt);
                }
                
                // Re-sorting moves the player's updated entry, because that entry is also stored
                // in the list.
                CalculateRanking(m_shopLevelEventFriendRanking);
            }

            // 通常用
            if (m_myShopLevelFriendRanking != null)
            {
                m_myShopLevelFriendRanking.UpdateScore(score, profit, perfectCount, maxComboCount, playTimeInt);
            }

            CalculateRanking(m_shopLevelFriendRanking);
        }

        public void UpdateShopLevelFriendRankingMovie(string url, bool isEvent)
        {
            // イベント用
            if (isEvent)
            {
                if (m_myShopLevelEventFriendRanking != null)
                {
                    m_myShopLevelEventFriendRanking.SetMovieUrl(url);
                }
            }

            // 通常用
            if (m_myShopLevelFriendRanking != null)
            {
                m_myShopLevelFriendRanking.SetMovieUrl(url);
            }
        }

        public void ClearShopLevelFriendRanking()
        {
            // The lists and their parameters are dropped, but the player's own entries are kept.
            m_shopLevelFriendRanking = null;
            m_shopLevelRankingParam = null;

            m_shopLevelEventFriendRanking = null;
            m_shopLevelEventRankingParam = null;
        }

        public RankingVO GetMyShopLevelFriendRanking(bool isEvent)
        {
            if (isEvent)
            {
                return m_myShopLevelEventFriendRanking;
            }
            else
            {
                return m_myShopLevelFriendRanking;
            }
        }

        /// <summary>
        /// Matches like GetShopLevelFriendRankingOffline but returns null instead of building a
        /// fallback, and changes no state.
        /// </summary>
        public List<RankingVO> GetShopLevelFriendRanking(ShopLevelRankingParamVO param)
        {
            // 直前のパラメータと比較
            if (m_shopLevelRankingParam != null && m_shopLevelRankingParam.IsMatch(param))
            {
                return m_shopLevelFriendRanking;
            }
            else if (m_shopLevelEventRankingParam != null && m_shopLevelEventRankingParam.IsMatch(param))
            {
                return m_shopLevelEventFriendRanking;
            }

            return null;
        }
    }
}
