/*
 * Drives the home screen's top bar, showing the player's name, level, coin and gem counts,
 * experience bar, country flag, online state and campaign sale icon. SetUser and SetCampaign store
 * the data objects. Update then runs every frame: it moves the shown coin and gem numbers a step
 * toward the real values and redraws every label from the stored user and campaign. InitPos places
 * the bar 200 units up, and ShowHeader then slides it into view once. SetIsCatUI must be called
 * before ShowHeader, because ShowHeader picks the normal or cat layout from it.
 */
using Core;
using Game.Common;
using Game.Lib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.VO;

namespace Game.View.HomeParts
{
		public class HomeHeader : MyMonoBehaviour
		{
				[SerializeField]
				private Text
						m_nameText;

				[SerializeField]
				private Text
						m_levelText;

				[SerializeField]
				private Text
						m_coinText;

				[SerializeField]
				private Text
						m_gemText;

				[SerializeField]
				private RectTransform
						m_expBar;

				[SerializeField]
				private Text
						m_isoCodeText;

				[SerializeField]
				private Transform
						m_flagParent;

				[SerializeField]
				private GameObject
						m_onlineMark;

				[SerializeField]
				private GameObject
						m_offlineMark;

				[SerializeField]
				private Button
						m_gemButton;

				[SerializeField]
				private RectTransform
						m_parent;

				[SerializeField]
				private GameObject
						m_normalUI;

				[SerializeField]
				private GameObject
						m_catUI;

				[SerializeField]
				private GameObject
						m_saleIcon;

				/// <summary>
				/// Upper limits for the shown numbers. The real values can be larger, but the label
				/// never shows more than these.
				/// </summary>
				private const int
						MAX_DISP_COIN = 999999999;

				private const int
						MAX_DISP_GEM = 9999999;

				private UserVO m_user;

				private Callback m_onMenu;

				private Callback m_onGemShop;

				private int m_dispCoin;

				private int m_dispGem;

				private bool m_initialize = false;

				private bool m_isCatUI = false;

				/// <summary>
				/// Starts at -1 so the first SetUserParam always loads a flag. After that, the flag
				/// reloads only when the user's country changes.
				/// </summary>
				private int m_dispCountryCode = -1;
				private CampaignVO m_campaign;

				/// <summary>
				/// Order matters: the shown numbers are stepped first, so SetUserParam writes this
				/// frame's values into the labels.
				/// </summary>
				private void Update()
				{
						UpdateGem ();
						UpdateCoin ();
						SetUserParam ();
						SetCampaignParam ();
				}

				public void SetIsCatUI(bool v)
				{
						m_isCatUI = v;
				}

				private void UpdateCoin()
				{
						if (this.m_user == null) {
								return;
						}
						this.m_dispCoin = Mathf.Min (MAX_DISP_COIN, this.CulcDispParam (this.m_dispCoin, this.m_user.GetCoin ()));
				}

				private void UpdateGem()
				{
						if (this.m_user == null) {
								return;
						}
						this.m_dispGem = Mathf.Min (MAX_DISP_GEM, this.CulcDispParam (this.m_dispGem, this.m_user.GetGem ()));
				}

				/// <summary>
				/// Moves disp toward current by a tenth of the gap plus one, without going past it.
				/// Large gaps close fast and small ones still move at least 1 per frame. Example:
				/// disp 0, current 100 gives 0 + 100/10 + 1 = 11, then 11 + 89/10 + 1 = 20. Going
				/// down, disp 100 and current 95 gives 100 - (0 + 1) = 99.
				/// </summary>
				private int CulcDispParam(int disp, int current)
				{
						int num = disp;
						if (disp < current) {
								num += Mathf.Abs (current - disp) / 10 + 1;
								num = Mathf.Min (num, current);
						}
						if (disp > current) {
								num -= Mathf.Abs (current - disp) / 10 + 1;
								num = Mathf.Max (num, current);
						}
						return num;
				}

				/// <summary>
				/// Sets the shown numbers to the real values at once, so a new user appears with no
				/// count-up animation. Later changes are animated by Update.
				/// </summary>
				public void SetUser(UserVO user)
				{
						this.m_user = user;
						this.m_dispGem = user.GetGem ();
						this.m_dispCoin = user.GetCoin ();
						SetUserParam ();
				}

				public void SetCampaign(CampaignVO value)
				{
						this.m_campaign = value;
						SetCampaignParam ();
				}

				public void SetOnGemShop(Callback value)
				{
						this.m_onGemShop = value;
				}

				/// <summary>
				/// Update calls SetCampaignParam every frame. So while a campaign is set, this
				/// hidden state lasts only until the next frame.
				/// </summary>
				public void HideSaleIcon()
				{
						this.SetActive (this.m_saleIcon, false);
				}

				private void SetUserParam()
				{
						if (this.m_user == null) {
								return;
						}
						this.SetText (this.m_nameText, this.m_user.GetName ());
						this.SetText (this.m_levelText, this.m_user.GetLevel ());
						this.SetText (this.m_coinText, this.m_dispCoin);
						this.SetText (this.m_gemText, this.m_dispGem);
						this.SetActive (this.m_onlineMark, this.m_user.IsOnLine ());
						this.SetActive (this.m_offlineMark, !this.m_user.IsOnLine ());
						this.SetInteractable (this.m_gemButton, true);
						// A next-level requirement of zero or less collapses the bar and avoids
						// dividing by zero. Otherwise the bar's x scale is exp/nextExp, for
						// example 30/120 = 0.25.
						if (this.m_user.GetNextExp () <= 0L) {
								this.SetLocalScale (this.m_expBar, Vector3.zero);
						} else {
								this.SetLocalScale (this.m_expBar, new Vector3 ((float)this.m_user.GetExp () / (float)this.m_user.GetNextExp (), 1f, 1f));
						}
						if (this.m_dispCountryCode != this.m_user.GetCountry ()) {
								this.LoadCountryIcon ();
                                this.m_dispCountryCode = this.m_user.GetCountry ();
                        }
                }

                private void SetCampaignParam()
                {
                        if (this.m_campaign == null)
                        {
                                return;
                        }
                        // The sale icon shows only when the campaign reports itself active and its
                        // expiry value is positive.
                        bool _isActive = this.m_campaign.IsCampaign() && this.m_campaign.GetCampaignExpire() > 0;
                        this.SetActive(this.m_saleIcon, _isActive);
                }

				private void LoadCountryIcon()
				{
						this.LoadPrefab (this.m_user.GetCountryFlagPrefabName (false), this.m_user.GetCountryFlagAssetBundleName (false), this.m_flagParent, true, true);
						this.SetText (this.m_isoCodeText, this.m_user.GetCountryMaster ().GetIsoCode ());
				}

				private void LoadedCountoryIcon(Dictionary<string,GameObject> gameObjects)
				{
						GameObject gameObject;
						string countryFlagPrefabName = this.m_user.GetCountryFlagPrefabName (false);
						gameObjects.TryGetValue (countryFlagPrefabName, out gameObject);
						this.SetLocalPosition (gameObject, Vector3.zero);
				}

				public void OnCoinShop()
				{
				}

				public void OnGemShop()
				{
						this.PlaySe (SoundManager.Se.Tap);
						MyMonoBehaviour.SafePerform (this.m_onGemShop);
				}

				public void SetOnMenu(Callback value)
				{
						this.m_onMenu = value;
				}

				public void OnMenu()
				{
						this.PlaySe (SoundManager.Se.Tap);
						MyMonoBehaviour.SafePerform (this.m_onMenu);
				}

				/// <summary>
				/// The bar is moved 200 units up and turned on only a frame later. m_initialize
				/// lets the next ShowHeader run exactly once.
				/// </summary>
				public void InitPos()
				{
						if (this.m_parent == null) {
								return;
						}
						this.WaitFrame (1, delegate {
								this.SetActive (this.m_parent.gameObject, true);
						});
						this.m_parent.localPosition = new Vector3 (0f, 200f, 0f);
						this.m_initialize = true;
				}

				public void ShowHeader()
				{
						if (!this.m_initialize) {
								return;
						}
						this.m_initialize = false;
						// Slides the bar down by 200 units over 0.5 seconds, which cancels the
						// offset set in InitPos.
						GameUtils.MoveByWithLinear (this.m_parent.gameObject, 0.5f, new Vector3 (0f, -200f, 0f), string.Empty, null, 0f);
						this.SetActive (this.m_normalUI, !this.m_isCatUI);
						this.SetActive (this.m_catUI, this.m_isCatUI);
				}
		}
}
