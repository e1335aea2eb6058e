/*
 * Builds the option popups and handles their buttons through static handlers. ShowOption creates
 * the Option01 popup and wires its callbacks to the handlers here, and OnOther does the same for
 * Option02. Each handler either opens another popup (profile input, gem history, web views, a
 * generated support page) or starts an asynchronous user proxy request, putting a loading overlay
 * up before the request and closing it in the callbacks. The static s_upgradedProfile and
 * s_updatedLanguage callbacks carry state from OnProfile and SetUpdatedLanguage to UpdatedProfile.
 * On each Facebook error path the code shows an alert and then refreshes Option01's button from
 * the proxy's link state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using Core;
using Game.VO;
using Game.Model;
using Game.Scene;
using Game.Common;
using Game.Lib;

using System.IO;
using System.Collections.Generic;

namespace Game.View.Common {
  public class Option : MyMonoBehaviour {

    public Option() {

    }

    /// <summary>
    /// Overwritten on every OnProfile call, and set to null by the parameterless overload, so only
    /// the latest caller is notified; it is read in UpdatedProfile.
    /// </summary>
    private static MyMonoBehaviour.Callback s_upgradedProfile = null;

    //----------------------------
    // メニュー
    //----------------------------
    public static void ShowOption() {
      // An Option01 already under the running scene means the menu is open, so a repeated tap
      // returns instead of stacking a second popup.
      var option1 = BaseScene.GetRunningScene().gameObject.GetComponentInChildren<Game.View.Common.Option01>();
      if(option1 != null) {
        return;
      }

      GameObject gameObject = Option01.Build();
      option1 = gameObject.GetComponent<Game.View.Common.Option01>();
      // A prefab without the Option01 component cannot be wired, so nothing is registered with the
      // scene.
      if(option1 == null) {
        return;
      }
      // Facebook sign-in and sign-out go through the popup's keyed listener table, found by the
      // handle strings that Option01 passes to Call; the other buttons use dedicated setters.
      var listeners = new Dictionary<string, MyMonoBehaviour.Callback>() {
        {Option01.SIGNIN_FACEBOOK_HANDLE, new MyMonoBehaviour.Callback(OnLogIn)},
        {Option01.SIGNOUT_FACEBOOK_HANDLE, new MyMonoBehaviour.Callback(OnLogOut)},
      };
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      option1.SetListeners(listeners);
      option1.SetOnProfile(new MyMonoBehaviour.Callback(OnProfile));
      option1.SetOnGem(new MyMonoBehaviour.Callback(OnGem));
      option1.SetOnOther(new MyMonoBehaviour.Callback(OnOther));
      option1.SetBackTitle(new MyMonoBehaviour.Callback(GotoTitle));
      option1.SetWebview(new MyMonoBehaviour.CallbackWithString(OnVerticalWebview));
      var language = userProxy.GetOwnLanguage();
      // The information URL is resolved once from the user's stored language when the popup is
      // built, so a popup that is already open keeps the old URL after a language change.
      var infomationUrl = GameUrls.GetInfomationUrl(LanguageMasterVO.GetOwnSystemLanguage(language));
      option1.SetInfomationUrl(infomationUrl);
      option1.SetIsLinkFacebook(userProxy.IsLinkedFacebook());

      // The popup is registered with the scene only after every callback and value has been set.
      BaseScene.SetPopupRunningScene(gameObject);
    }

    /// <summary>
    /// Used as the "no" callback of the return-to-title dialog; it only turns touches back on.
    /// </summary>
    private static void OnClose() {
      TouchListener.EnabledTouches();
    }

    // プロフィール---------------
    public static void OnProfile() {
      // Option01's profile button uses this overload, and passing null clears any callback left by
      // an earlier caller.
      OnProfile(null);
    }

    private static Callback s_updatedLanguage;
    /// <summary>
    /// 言語が変更された時
    /// </summary>
    public static void SetUpdatedLanguage(Callback v)
    {
      // Static and never cleared in this class, so one callback stays in effect for every later
      // profile update until it is replaced.
      s_updatedLanguage = v;
    }

    public static void OnProfile(Callback upgradedProfile)
    {
      s_upgradedProfile = upgradedProfile;
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      var user = userProxy.GetUser();
      // Offline, the user is updated with an empty Changeable and the dialog opens at once, with
      // no server check. Online, the overlay opens first and ShowProfile runs as the CheckProfile
      // callback.
      if(user.IsOnLine() == false) {
        user.Update(new UserVO.Changeable());
        ShowProfile();
        return;
      }
      NowLoading.Open();
      userProxy.CheckProfile(new Definitions.Callback(ShowProfile));
    }

    private static void ShowProfile() {
      GameObject dialog = TitleParts.InputName.Build();
      TitleParts.InputName profile = dialog.GetComponent<TitleParts.InputName>();
      if(profile == null) {
        return;
      }
      var masterProxy = RootProxy.GetInstance.GetMasterProxy();
      // Fills the dialog's choice lists from the master proxy before the defaults are applied from
      // HomeProxy's user.
      profile.SetMasters(masterProxy.GetCountryMastersToList()
                         , masterProxy.GetConstellationMastersToList()
                         , masterProxy.GetFavoriteAnimalMastersToList()
                         , masterProxy.GetFavoriteFoodMastersToList());
      profile.SetOnPushOkButton(new System.Action<UserVO.Info>(OnUpdateProfile));
      profile.SetDefaultParams(HomeProxy.GetInstance.GetUser());
      profile.Open();
      BaseScene.SetPopupRunningScene(dialog);
      // Closes the overlay that OnProfile opens on its online branch; on the offline branch no
      // overlay was opened.
      NowLoading.Close();
    }

    private static void OnUpdateProfile(UserVO.Info userInfo) {
      var user = HomeProxy.GetInstance.GetUser();
      // The language master is rebuilt only when the chosen language differs from the user's
      // current one, and this happens before the update request is sent. Enum.ToObject converts
      // the integer code even when no LANGUAGE member has that value.
      if(user.GetLanguage() != userInfo.language) {
        var masterProxy = RootProxy.GetInstance.GetMasterProxy();
        masterProxy.CreateOwnLanguages(
          (LanguageMasterVO.LANGUAGE)System.Enum.ToObject(typeof(LanguageMasterVO.LANGUAGE), userInfo.language)
        );
      }
      NowLoading.Open();
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      // UpdatedProfile runs on success and UpdatedErrorProfile on failure, and each one closes the
      // overlay opened just above.
      userProxy.UpdateProfile(userInfo, new Definitions.Callback(UpdatedProfile), new System.Action<ErrorCode>(UpdatedErrorProfile));
    }

    private static void UpdatedProfile() {
      NowLoading.Close();
      // If the popup parent or the InputName window is missing, the method returns before either
      // stored callback runs.
      Transform parent = BaseScene.GetPopupParentRunningScene();
      if(parent == null) {
        return;
      }

      // 自分のプロフィールウインドウを閉じる
      var profWindow = parent.GetComponentInChildren<TitleParts.InputName>();
      if(profWindow == null) {
        return;
      }

      profWindow.OnClose();

      // The language callback runs before the profile callback, and it runs on every successful
      // update, even when the language did not change.
      if(s_updatedLanguage != null) {
        s_updatedLanguage();
      }
      if(s_upgradedProfile != null) {
        s_upgradedProfile();
      }
    }

    private static void UpdatedErrorProfile(ErrorCode code) {
      NowLoading.Close();

      // An invalid name gets its own localized message, and every other error code falls through
      // to the generic error alert.
      switch (code) {
      case ErrorCode.User_InvalidNameError:
        AlertBox.Create(
          AlertBox.ALERTBOX_TYPE.OK
          , Core.Utils.GetLocalizationString("ERROR_35_NYURYOKUSARETANAMAEHASHIYOSURUKOTOGADEKIMASENBETSUNONAMAEONYURYOKUSHITEKUDASAI"));
        break;
      default:
        AlertBox.Create(
          AlertBox.ALERTBOX_TYPE.OK
          , "ERROR_2_TSUSHINERAGAHASSEISHIMASHITATSUSHINKANKYONOYOITOKORODESAIDOSETSUZOKUOTAMESHITEMITEKUDASAI");
        break;
      }
    }

    // gem 履歴ダイアログ
    private static void OnGem() {
      // When offline, the history is not opened; the alert's callback returns to the title
      // instead.
      if(Core.UnityUtils.IsOnline() == false) {
        AlertBox.Create(AlertBox.ALERTBOX_TYPE.OFFLINE, GameUtils.GetOfflineModeErrorMessage(), new MyMonoBehaviour.Callback(OnBackTitle));
        return;
      }
      // 履歴ダイアログがすでにあったら終了
      var history = BaseScene.GetRunningScene().gameObject.GetComponentInChildren<Game.View.Common.PurchaseHistory>();
      if(history != null) {
        return;
      }

      NowLoading.Open();

      // 無課金ジェムと有課金ジェムを最新の状態にしてからウインドウを開くようにする
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      // Fresh free and paid gem counts are loaded before the window opens. LoadedGem receives them
      // on success, and on failure the anonymous delegate only closes the overlay.
      userProxy.LoadDisplayGem(LoadedGem, delegate() { NowLoading.Close(); } );
    }

    private static void GotoTitle() {
      var title = "OPTION_36_TAITORUHEMODORU";
      var message = "OPTION_37_TAITORUHEMODORIMASUTAITORUHEMODORIMASUYOROSHIIDESUKA";

      // Choosing "yes" goes to OnBackTitle and choosing "no" goes to OnClose.
      AlertBox.Create(AlertBox.ALERTBOX_TYPE.YES_NO, title, message, new MyMonoBehaviour.Callback(OnBackTitle), new MyMonoBehaviour.Callback(OnClose));
    }

    /// <summary>
    /// タイトルに戻る決定
    /// </summary>
    private static void OnBackTitle() {
      GameUtils.RunCookingTime();
      BaseScene.BackTitle();
    }

    private static void LoadedGem(int freeGem, int paidGem) {
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      var user = userProxy.GetUser();

      GameObject gameObject = PurchaseHistory.Build();
      Game.View.Common.PurchaseHistory purchaseHistory = gameObject.GetComponent<Game.View.Common.PurchaseHistory>();
      if(purchaseHistory == null) {
        return;
      }
      // The cached user counts are updated only after the component check passes.
      // PurchaseHistory.SetGem takes the paid count first, the reverse of this method's
      // parameters: with freeGem 5 and paidGem 20 it is called as SetGem(20, 5).
      user.SetGem(freeGem, paidGem);
      purchaseHistory.SetGem(paidGem, freeGem);
      BaseScene.SetPopupRunningScene(gameObject);
      NowLoading.Close();
    }

    // その他
    private static void OnOther() {
      // Uses the same duplicate guard as ShowOption, this time for Option02.
      var option2 = BaseScene.GetRunningScene().gameObject.GetComponentInChildren<Game.View.Common.Option02>();
      if(option2 != null) {
        return;
      }

      GameObject gameObject = Option02.Build();
      option2 = gameObject.GetComponent<Game.View.Common.Option02>();
      if(option2 == null) {
        return;
      }

      option2.SetOnWebView(new MyMonoBehaviour.CallbackWithString(OnWebView));
      option2.SetOnSupport(new MyMonoBehaviour.Callback(OnSupport));
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      var resourceVersion = DownloadProxy.GetResourceVersionToString();
      var language = userProxy.GetOwnLanguage();
      var termsUrl = GameUrls.GetTermsUrl(resourceVersion, LanguageMasterVO.GetOwnSystemLanguage(language));
      var copyRights = GameUrls.GetCopyRightsUrl(resourceVersion);
      option2.SetUrls(termsUrl, GameUrls.GetSupportUrl(), GameUrls.GetCredits(resourceVersion), copyRights);
      BaseScene.SetPopupRunningScene(gameObject);
    }

    /// <summary>
    /// Opens the URL exactly as given in the vertical window; OnWebView instead rewrites its URL
    /// through RootProxy.MakeCdnUrl first.
    /// </summary>
    private static void OnVerticalWebview(string url) {
      GameObject gameObject = WebViewWindow.Build("Prefab/Common/Window/VerticalWebViewWindow");
      WebViewWindow webView = gameObject.GetComponent<WebViewWindow>();
      if(webView == null) {
        return;
      }
      webView.Open(url);
      BaseScene.SetPopupRunningScene(gameObject);
    }

    private static void OnWebView(string url) {
      GameObject gameObject = WebViewWindow.Build(string.Empty);
      WebViewWindow webView = gameObject.GetComponent<WebViewWindow>();
      if(webView == null) {
        return;
      }
      url = RootProxy.MakeCdnUrl(url);
      webView.Open(url);
      BaseScene.SetPopupRunningScene(gameObject);
    }

    /// <summary>
    /// サポートページへ
    /// </summary>
    private static void OnSupport() {
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      // With no user proxy the method returns before the overlay is shown, so nothing happens.
      if(userProxy == null) {
        return;
      }
      // Uses the scene's own loading indicator rather than NowLoading, and both the success and
      // the failure callback turn it off.
      BaseScene.GetRunningScene().ShowNowLoading(true);
      userProxy.LoadBridgeUserNativeTagName(
      (tag)=>{
        BaseScene.GetRunningScene().ShowNowLoading(false);
        ShowSupport(tag);
      },
      ()=>{
        BaseScene.GetRunningScene().ShowNowLoading(false);
      });
    }

    /// <summary>
    /// Writes a local page that posts the tag and its keyword to the support URL, then opens that
    /// page in a web view through a file URL.
    /// </summary>
    private static void ShowSupport(string tag) {
      var gameObject = WebViewWindow.Build(string.Empty);
      WebViewWindow webView = GetComponent<WebViewWindow>(gameObject, false);
      if(webView == null) {
        return;
      }
      var keyword = GameUtils.GetSupportKeyword(tag);
      // The file name under persistentDataPath is fixed, so each call overwrites the page written
      // by the previous call.
      var htmlFile = Path.Combine(UnityEngine.Application.persistentDataPath, "support.html");
      CreateSupportHtml(htmlFile, GameUrls.GetSupportUrl(), tag, keyword);
      webView.Open("file://" + htmlFile);
      BaseScene.SetPopupRunningScene(gameObject);
    }

    private static void CreateSupportHtml(string filepath, string url, string tagName, string k) {
      // Opening with append set to false truncates any existing page.
      using (var streamWriter = new StreamWriter(filepath, false)) {
        // Each value passes through HtmlAttributeEncode because it lands inside a double-quoted
        // attribute. The form is submitted by a document-ready handler that depends on the
        // externally loaded script, and until then the page shows only a blank submit button.
        streamWriter.Write("<html><head><script src= \"https://ajax.googleapis.com/ajax/libs/jquery/1.7.0/jquery.min.js\"></script><script type=\"text/javascript\">$(document).ready(function(){ $(\"#redirectForm\").submit(); });</script></head><body><form id=\"redirectForm\" method=\"POST\" enctype=\"application/x-www-form-urlencoded\" action=\"" + HtmlAttributeEncode(url) + "\">"
          +"<input type=\"hidden\" name=\"tagname\" value=\"" + HtmlAttributeEncode(tagName) + "\" />"
          +"<input type=\"hidden\" name=\"k\" value=\"" + HtmlAttributeEncode(k) + "\" />"
          +"<input type=\"submit\" value=\"\">"
          +"</form></body></html>");
        streamWriter.Close();
      }
    }

    /// <summary>
    /// Null or empty input gives an empty string, so a missing tag or keyword is posted as an empty
    /// field. For example, a"b becomes a&amp;quot;b.
    /// </summary>
    private static string HtmlAttributeEncode(string value) {
      if(string.IsNullOrEmpty(value)) {
        return string.Empty;
      }
      // The ampersand is replaced first. Otherwise the ampersands added by the later entities
      // would be encoded twice, so "<" would become "&amp;lt;".
      return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
    }

    private static void ShowSupport() {
    }

    /// <summary>
    /// The link chain runs RequestFacebookLogin, then RequestFacebookUserInfo, then
    /// RequestLinkFacebook, then RequestFriends. The overlay opened here stays up through every
    /// step until the friends callback or one of the error handlers closes it.
    /// </summary>
    private static void OnLogIn() {
      if(Core.UnityUtils.IsOnline() == false) {
        AlertBox.Create(AlertBox.ALERTBOX_TYPE.OFFLINE, GameUtils.GetOfflineModeErrorMessage(), new MyMonoBehaviour.Callback(OnBackTitle));
        return;
      }
      NowLoading.Open();
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      userProxy.RequestFacebookLogin(new Definitions.Callback(OnRequestFacebookLogin), new Definitions.Callback(OnErrorRequestFacebookLogin));
    }
    /// <summary>
    /// Unlinking is a single request, and both of its outcomes close the overlay and refresh the
    /// button.
    /// </summary>
    private static void OnLogOut() {
      if(Core.UnityUtils.IsOnline() == false) {
        AlertBox.Create(AlertBox.ALERTBOX_TYPE.OFFLINE, GameUtils.GetOfflineModeErrorMessage(), new MyMonoBehaviour.Callback(OnBackTitle));
        return;
      }
      NowLoading.Open();
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      userProxy.RequestUnlinkFacebook(new Definitions.Callback(OnRequestUnlinkFacebook), new Definitions.Callback(OnErrorRequestUnlinkFacebook));
    }
    private static void OnRequestUnlinkFacebook() {
      NowLoading.Close();
      // If the popup was closed while the request was running, there is no button to update.
      var option1 = BaseScene.GetRunningScene().gameObject.GetComponentInChildren<Game.View.Common.Option01>();
      if(option1 == null) {
        return;
      }
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      // The label is taken from the proxy's current link state rather than assumed from the
      // request's success.
      option1.SetIsLinkFacebook(userProxy.IsLinkedFacebook());
    }
    private static void OnErrorRequestUnlinkFacebook() {
      NowLoading.Close();
      AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, "ERROR_2_TSUSHINERAGAHASSEISHIMASHITATSUSHINKANKYONOYOITOKORODESAIDOSETSUZOKUOTAMESHITEMITEKUDASAI");
      // The button is refreshed from the proxy even after a failure, so the label matches whatever
      // state the proxy ended in.
      var option1 = BaseScene.GetRunningScene().gameObject.GetComponentInChildren<Game.View.Common.Option01>();
      if(option1 == null) {
        return;
      }
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      option1.SetIsLinkFacebook(userProxy.IsLinkedFacebook());
    }
    private static void OnRequestFacebookLogin() {
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      userProxy.RequestFacebookUserInfo(new System.Action<FacebookResponseDataElements.ResponseUserInfo>(OnRequestFacebookUserInfo), new Definitions.Callback(OnErrorRequestFacebookUserInfo));
    }
    private static void OnErrorRequestFacebookLogin() {
      NowLoading.Close();
      AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, "ERROR_2_TSUSHINERAGAHASSEISHIMASHITATSUSHINKANKYONOYOITOKORODESAIDOSETSUZOKUOTAMESHITEMITEKUDASAI");
      var option1 = BaseScene.GetRunningScene().gameObject.GetComponentInChildren<Game.View.Common.Option01>();
      if(option1 == null) {
        return;
      }
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      option1.SetIsLinkFacebook(userProxy.IsLinkedFacebook());
    }
    private static void OnRequestFacebookUserInfo(FacebookResponseDataElements.ResponseUserInfo response) {
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      // Links the account using the id and the profile picture URL taken from the user info
      // response.
      userProxy.RequestLinkFacebook(response.id, response.picture.data.url, new Definitions.Callback(OnRequestLinkFacebook), new Definitions.Callback(OnErrorRequestLinkFacebook));
    }
    private static void OnErrorRequestFacebookUserInfo() {
      NowLoading.Close();
      AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, "ERROR_2_TSUSHINERAGAHASSEISHIMASHITATSUSHINKANKYONOYOITOKORODESAIDOSETSUZOKUOTAMESHITEMITEKUDASAI");
      var option1 = BaseScene.GetRunningScene().gameObject.GetComponentInChildren<Game.View.Common.Option01>();
      if(option1 == null) {
        return;
      }
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      option1.SetIsLinkFacebook(userProxy.IsLinkedFacebook());
    }
    private static void OnRequestLinkFacebook() {
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      // The overlay opened by OnLogIn is closed only inside this friends callback, after the link
      // itself has succeeded.
      userProxy.RequestFriends(()=>{
        NowLoading.Close();
        var option1 = BaseScene.GetRunningScene().gameObject.GetComponentInChildren<Game.View.Common.Option01>();
        if(option1 == null) {
          return;
        }
        var _userProxy = RootProxy.GetInstance.GetUserProxy();
        option1.SetIsLinkFacebook(_userProxy.IsLinkedFacebook());
      });
    }
    private static void OnErrorRequestLinkFacebook() {
      NowLoading.Close();
      AlertBox.Create(AlertBox.ALERTBOX_TYPE.OK, "ERROR_2_TSUSHINERAGAHASSEISHIMASHITATSUSHINKANKYONOYOITOKORODESAIDOSETSUZOKUOTAMESHITEMITEKUDASAI");
      var option1 = BaseScene.GetRunningScene().gameObject.GetComponentInChildren<Game.View.Common.Option01>();
      if(option1 == null) {
        return;
      }
      var userProxy = RootProxy.GetInstance.GetUserProxy();
      option1.SetIsLinkFacebook(userProxy.IsLinkedFacebook());
    }
  }
}
