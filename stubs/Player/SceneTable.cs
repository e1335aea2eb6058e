// The host's part: the one table that stands for the scene files. Scenes are engine assets and are
// not written; each scene here is its root objects and the game's scripts on them. The engine stand-in
// fills their inspector fields with blanks before Awake.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static class SceneTable
	{
		/// <summary>Scene name -> the scripts on its root objects (one root object each, named after the script).</summary>
		public static readonly Dictionary<string, Type[]> Scenes = new Dictionary<string, Type[]>
		{
			{ "Start", new[] { typeof(Game.Scene.GameEntry), typeof(LoadLevelManager) } },
			{ "Title", new[] { typeof(Game.Scene.TitleScene) } },
			{ "GotoTitle", new[] { typeof(Game.Scene.GotoTitle) } },
			{ "GotoHome", new[] { typeof(Game.Scene.GotoHome) } },
			{ "Home", new[] { typeof(Game.Scene.HomeScene) } },
			{ "GotoUpgrade", new[] { typeof(Game.Scene.GotoUpgrade) } },
			{ "Upgrade", new[] { typeof(Game.Scene.UpgradeScene) } },
			{ "ReloadStage", new[] { typeof(Game.Scene.ReloadStage) } },
			{ "Stage", new[] { typeof(Game.Scene.StageScene) } },
			{ "GotoQuestionnaire", new[] { typeof(Game.Scene.GotoQuestionnaire) } },
			{ "Loading", new[] { typeof(Loading) } },
		};

		/// <summary>Seconds the splash animation of "Start" plays before its end event.</summary>
		public static float SplashSeconds = 3f;

		public static void Build(string sceneName)
		{
			if (!Scenes.TryGetValue(sceneName, out Type[] scripts))
			{
				Engine.LogError("scene not in the table: " + sceneName);
				return;
			}
			GameObject last = null;
			foreach (Type script in scripts)
			{
				GameObject root = last = new GameObject(script.Name);
				// A scene's own parents that BaseScene finds by name (GetPopupParent, GetCacheParent, GetEffectParent, GetDebugParent).
				if (typeof(Game.Scene.BaseScene).IsAssignableFrom(script))
					foreach (string part in new[] { "Popup", "Cache", "Effect", "Debug" }) new GameObject(part).transform.SetParent(root.transform, false);
				root.AddComponent(script);
			}
			if (sceneName == "Home") AddShopIcons(last.transform);
			// The stage's header place, which StageScene.CreateHeader finds by name.
			if (sceneName == "Stage") new GameObject("Header").transform.SetParent(last.transform, false);
			if (sceneName == "Start")
				new GameObject("SplashAnimationEvent").AddComponent<AnimationEventSender>().Send(
					typeof(Game.Scene.GameEntry).Name, "FinishedJalrirenFadeAnimation", SplashSeconds);
		}

		/// <summary>The home's map, a scene object: one ShopIcon per shop, each with the shop code the scene sets on it, and the event icon.
		/// Collaboration shops have no place of their own: the event icon leads to one, and place 6 is taken by the MD collaboration's shop.</summary>
		static void AddShopIcons(Transform home)
		{
			GameObject map = new GameObject("shopIcons");
			map.transform.SetParent(home, false);
			System.Reflection.FieldInfo code = typeof(Game.View.HomeParts.ShopIcon).GetField("m_shopCode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			foreach (Game.VO.ShopMasterVO shop in Game.Model.RootProxy.GetInstance.GetMasterProxy().GetShopMasters() ?? new List<Game.VO.ShopMasterVO>())
			{
				if (shop.IsCollabo()) continue;
				GameObject icon = new GameObject("ShopIcon_" + shop.GetCode().ToString("00"));
				icon.transform.SetParent(map.transform, false);
				code.SetValue(icon.AddComponent<Game.View.HomeParts.ShopIcon>(), shop.GetCode());
			}
			new GameObject("EventIcon").AddComponent<Game.View.HomeParts.EventIcon>().transform.SetParent(map.transform, false);
		}
	}

	/// <summary>Delivers one animation event (Unity's SendMessage from an animation clip) after the clip's length.</summary>
	public sealed class AnimationEventSender : MonoBehaviour
	{
		string m_target, m_method;
		float m_seconds;

		public void Send(string target, string method, float seconds)
		{
			m_target = target;
			m_method = method;
			m_seconds = seconds;
		}

		IEnumerator Start()
		{
			yield return new WaitForSeconds(m_seconds);
			GameObject target = GameObject.Find(m_target);
			if (target != null) target.SendMessage(m_method);
			Destroy(gameObject);
		}
	}
}
