/*
 * Wraps the Facebook SDK for login, logout and Graph API calls. RequestLogin makes sure the SDK is
 * initialized before logging in. Every Graph request goes through the Request overloads into
 * FB.API, and OnRequest sends cancelled or failed results to the error callback and the raw JSON
 * to the success callback. Typed requests then parse that JSON with LitJson through
 * OnRequestComplete.
 */
using Facebook.Unity;
using static Game.Common.Definitions;
using static Game.VO.FacebookResponseDataElements;
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Model
{
  public class FacebookProxy : BaseProxy
  {
    public bool IsLoggedIn()
    {
      // Reports false until FB.Init has finished, so the login state is never read from an
      // uninitialized SDK.
      if (FB.IsInitialized) return FB.IsLoggedIn;
      return false;
    }

    public void RequestLogin(Callback complete, Callback error)
    {
      if(! FB.IsInitialized) {
        // Initializes the SDK and calls RequestLogin again from the init callback, so the login
        // itself runs only once the SDK is ready.
        FB.Init(delegate() {
          RequestLogin(complete, error);
        });
        return;
      }
      var permissions = new List<string>() { "public_profile", "user_friends" };

      FacebookDelegate<ILoginResult> OnComplete = delegate (ILoginResult result)
      {
        // Success is judged by FB.IsLoggedIn after the dialog closes, so a cancelled or failed
        // login leaves it false and calls error.
        if (!FB.IsLoggedIn) {
          SafePerform(error);
        } else {
          SafePerform(complete);
        }
      };
      FB.LogInWithReadPermissions(permissions, OnComplete);
    }

    public void RequestLogout()
    {
      FB.LogOut();
    }

    public void RequestFriends(System.Action<ResponseFriends> complete, Callback error)
    {
      Request("me/friends?fields=picture,name", delegate(string json) {
        OnRequestComplete<ResponseFriends>(json, complete);
      }, error);
    }

    public void RequestUserInfo(System.Action<ResponseUserInfo> complete, Callback error)
    {
      Request("me?fields=picture,name", delegate(string json) {
        OnRequestComplete<ResponseUserInfo>(json, complete);
      }, error);
    }

    public void RequestPostImage(string message, string filepath, Callback complete)
    {
      // A missing file calls complete without posting anything.
      if (System.IO.File.Exists(filepath) == false) {
        SafePerform(complete);
        return;
      }

      var bytes = System.IO.File.ReadAllBytes(filepath);
      var form = new WWWForm();
      form.AddBinaryData("image", bytes, "screenshot.png");
      form.AddField("message", message);
      // complete is also passed as the error callback, so the caller is told the post ended but
      // not whether it succeeded.
      Request("me/photos", HttpMethod.POST, form, delegate(string json) {
        SafePerform(complete);
      }, complete);
    }

    private void OnRequestUserInfo(string json, System.Action<ResponseUserInfo> callback)
    {
      var data = JsonMapper.ToObject<ResponseUserInfo>(json);
      SafePerform(callback, data);
    }
    private void Request(string query, System.Action<string> onComplete, Callback onError)
    {
      Request(query, HttpMethod.GET, null, onComplete, onError);
    }

    private void Request(string query, HttpMethod httpMethod, WWWForm formdata, System.Action<string> onComplete, Callback onError)
    {
      // A form picks the FB.API overload that carries a body; the GET overload passes null here.
      if (formdata != null) {
        FB.API(query, httpMethod, delegate(IGraphResult result) { OnRequest(result, onComplete, onError, query); }, formdata);
      } else {
        FB.API(query, httpMethod, delegate(IGraphResult result) { OnRequest(result, onComplete, onError, query); });
      }
    }
    private void OnRequestComplete<T>(string json, System.Action<T> callback)
    {
      var data = JsonMapper.ToObject<T>(json);
      SafePerform(callback, data);
    }
    private void OnRequest(IResult result, System.Action<string> complete, Callback error, string query)
    {
      // A cancelled result and an error string both end in the error callback without any detail.
      // Only a result that is neither delivers RawResult.
      if (result.Cancelled) {
        SafePerform(error);
        return;
      }
      if (!string.IsNullOrEmpty(result.Error)) {
        SafePerform(error);
        return;
      }
      SafePerform(complete, result.RawResult);
    }
  }
}
