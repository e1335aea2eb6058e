/*
 * A selectable button for one ranking category. Its owner supplies the category, the ranking
 * parameters, the user, the rank-in info and a push callback, and then calls UpdateUI to redraw
 * it. Categories the user keeps secret get the secret sprite and a disabled button. Otherwise the
 * button is enabled, marked selected when its category is the current ranking type, and shows a
 * rank-in badge taken from event or shop info. Pressing it reports its category to the callback.
 */
using UnityEngine;

namespace Game.View.RankingParts
{
    public class RankingTypeButton : Game.Common.MyMonoBehaviour
    {
        [SerializeField]
        UnityEngine.UI.Button m_button;

        [SerializeField]
        UnityEngine.UI.Image m_buttonBg;

        [SerializeField]
        GameObject m_selectIcon;

        [SerializeField]
        GameObject m_icon;

        [SerializeField]
        GameObject m_rankIn;

        System.Action<VO.RankingVO.CATEGORY> m_onPushed;

        VO.RankingParamVO m_rankingParam;

        VO.UserVO m_user;

        VO.RankingInfoVO m_rankingInfo;

        VO.RankingVO.CATEGORY m_category = VO.RankingVO.CATEGORY.WORLD;

        /// <summary>
        /// Profile code whose icon was last requested; -1 makes sure the first enabled UpdateUI
        /// loads an icon.
        /// </summary>
        int m_dispCode = -1;

        public void SetRankingType(VO.RankingVO.CATEGORY value)
        {
            m_category = value;
        }

        public void SetRankingParam(VO.RankingParamVO value)
        {
            m_rankingParam = value;
        }

        public void SetUser(VO.UserVO value)
        {
            m_user = value;
        }

        /// <summary>
        /// The button listener is attached here, so pushes do nothing useful until a callback has
        /// been set.
        /// </summary>
        public void SetOnPushed(System.Action<VO.RankingVO.CATEGORY> value)
        {
            m_onPushed = value;
            SetButtonListener(m_button, OnPushed);
        }

        public void SetRankingInfo(VO.RankingInfoVO value)
        {
            m_rankingInfo = value;
        }

        /// <summary>
        /// Returns without changing anything until both the user and the ranking parameters are
        /// set.
        /// </summary>
        public void UpdateUI()
        {
            // ユーザー情報アサート
            if (m_user == null)
            {
                return;
            }

            // ランキングパラメータアサート
            if (m_rankingParam == null)
            {
                return;
            }

            // ランクインアイコン初期化
            SetActive(m_rankIn, false);

            // 非公開ボタン
            if (m_user.IsSecret(m_category))
            {
                GameObject secretButton = Assets.AssetBundlesStorehouse.GetInstance.GetPrefab(
                    "Prefab/NewRanking/SecretButton");
                // The background copies the sprite from the Image on the shared secret-button
                // prefab.
                SetSprite(m_buttonBg, Game.Common.MyMonoBehaviour.GetComponent<UnityEngine.UI.Image>(secretButton, false));
                SetInteractable(m_button, false);
                SetActive(m_selectIcon, false);
            }
            // 通常ボタン
            else
            {
                SetInteractable(m_button, true);
                // The enum value of this button's category is compared with the integer ranking
                // type of the parameters.
                SetActive(m_selectIcon, (int)m_category == m_rankingParam.GetRankingType());

                // Event rankings read event info and other rankings read shop info for the shop
                // level type. With no info, or no match, the badge stays hidden.
                if (m_rankingParam.IsEvent())
                {
                    if (m_rankingInfo != null)
                    {
                        VO.RankingInfoEventVO eventInfo =
                            m_rankingInfo.GetRankingInfoEvent(
                            m_rankingParam.GetCode(),
                            (int)m_category);
                        
                        if (eventInfo != null)
                        {
                           SetActive(m_rankIn, eventInfo.IsRankIn());   
                        }
                     }
                }
                else
                {
                    if (m_rankingInfo != null)
                    {
                        VO.RankingInfoShopVO shopInfo =
                            m_rankingInfo.GetRankingInfoShop(
                            m_rankingParam.GetCode(),
                            (int)m_category,
                            m_rankingParam.GetShopLevelType());

                        if (shopInfo != null)
                        {
                            SetActive(m_rankIn, shopInfo.IsRankIn());
                        }
                     }
                }

                GameObject normalButton = Assets.AssetBundlesStorehouse.GetInstance.GetPrefab(
                    "Prefab/NewRanking/NormalButton");
                SetSprite(m_buttonBg, Game.Common.MyMonoBehaviour.GetComponent<UnityEngine.UI.Image>(normalButton, false));
                
                // The profile icon is reloaded only when the user's profile code for this category
                // differs from the one last loaded.
                if (m_dispCode != m_user.GetProfileCode(m_category))
                {
                    m_dispCode = m_user.GetProfileCode(m_category);
                    LoadPrefab(
                        m_user.GetProfilePrefabPath(m_category),
                        m_user.GetProfileAssetBundleName(m_category),
                        m_icon,
                        false,
                        false);
                }
            }
        }

        void OnPushed()
        {
            SafePerform(m_onPushed, m_category);
        }
    }
}
