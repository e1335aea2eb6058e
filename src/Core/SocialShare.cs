/*
 * Shares text, a URL and an image path through a static method of an Android Java class, aimed at
 * the app whose package name matches the chosen ShareType. Post stores one pending callback before
 * calling Java. The string result is handled by OnPosted, which maps it to an ErrorType, passes it
 * to the stored callback through SafePerform and then clears the callback.
 */
using UnityEngine;
using Game.Common;
using System.Collections.Generic;

namespace Core
{
	public class SocialShare : MyMonoBehaviour
	{
	    public enum ShareType
	    {
	        None,
			Facebook,
			Twitter,
			Line,
	    }

		public enum ErrorType
		{
		    None,
		    NotFound,
			Cancel,
		    Unknown,
			NotFoundFile,
		}


		/// <summary>
		/// Maps each share target to the Android package passed to Java; None passes an empty
		/// string.
		/// </summary>
		private static readonly Dictionary<ShareType, string> PACKAGE_NAMES
		= new Dictionary<ShareType, string>
		{
		    {ShareType.None, string.Empty},
		    {ShareType.Facebook, "com.facebook.katana"},
		    {ShareType.Twitter, "com.twitter.android"},
		    {ShareType.Line, "jp.naver.line.android"}
		};

		private static readonly string GAME_OBJECT_NAME = "SocialShare";

		private static SocialShare s_instance;
		private static GameObject  s_parent = null;

		public static SocialShare GetInstance
		{
			get
			{
				if ( s_instance == null )
				{
					// If the host object exists but the cached reference is null, the component is
					// read from it instead of creating a second host.
					if (s_parent == null)
					{
						s_parent = new GameObject (GAME_OBJECT_NAME);
						s_instance = s_parent.AddComponent<SocialShare>();
						DontDestroyOnLoad (s_parent);
					}
					else
					{
						s_instance = s_parent.GetComponent<SocialShare>();

					}
				}
				return s_instance;
			}
		}

		/// <summary>
		/// ポストを実行する
		/// </summary>
		/// <param name="shareType">シェアする相手のSNS</param>
		/// <param name="callback">結果を受け取るコールバック</param>
		public void Post(string text, string url, string texturepath, ShareType shareType = ShareType.None, System.Action<ErrorType> callback = null)
		{
			// Only one callback is held, so a second Post made before the first reply replaces the
			// first callback.
			m_callback = callback;
			using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.android.social.SocialShare"))
			{
				androidJavaClass.CallStatic("Post", text, url, texturepath, PACKAGE_NAMES[shareType]);
			}
        }
		private void OnPosted(string message)
		{
		    // Only exact matches count: NOT_AVAILABLE gives NotFound, SUCCESS gives None, and
		    // anything else gives Unknown; Cancel and NotFoundFile are not produced here.
		    if (message.CompareTo("NOT_AVAILABLE") == 0)
		    {
		        OnPosted(ErrorType.NotFound);
		    }
			else if (message.CompareTo("SUCCESS") == 0)
			{
				OnPosted(ErrorType.None);
			}
			else
			{
				OnPosted(ErrorType.Unknown);
			}
		}

		private void OnPosted(ErrorType message)
		{
		    SafePerform(m_callback, message);
		    // Clearing it keeps a later reply from reaching the same callback again.
		    m_callback = null;
		}

		private System.Action<ErrorType> m_callback;
	}
}
