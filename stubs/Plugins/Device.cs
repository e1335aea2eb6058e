// Stand-in for the phone side of the game's Beacapp plug-in (com.daltalor.cookinglibs.Beacapp, the
// beacon scanner of the partner shops), registered in the Android stand-in's table of Java classes
// (AndroidDevice.Classes) when this assembly loads. start(objectName, methodName) begins a scan and
// stop() ends it; both are logged. No beacon is near: a shop's beacon is "found" only when a test or
// the Player calls Beacapp.Detect(shopId), which, during a scan, sends the shop id to the scanner's
// object as the plug-in would (UnitySendMessage, next frame).
using System.Runtime.CompilerServices;
using UnityEngine;

public static class Beacapp
{
	public const string ClassName = "com.daltalor.cookinglibs.Beacapp";

	/// <summary>True while the game scans.</summary>
	public static bool scanning { get; private set; }
	private static string s_objectName;
	private static string s_methodName;

	[ModuleInitializer]
	internal static void Register()
	{
		lock (AndroidDevice.Classes)
		{
			AndroidDevice.Classes[ClassName] = Handle;
		}
	}

	/// <summary>A beacon of the shop with this id comes in range; false when no scan runs.</summary>
	public static bool Detect(string shopId)
	{
		if (!scanning)
		{
			return false;
		}
		AndroidDevice.UnitySendMessage(s_objectName, s_methodName, shopId);
		return true;
	}

	private static object Handle(AndroidCall call)
	{
		if (call.kind != AndroidCallKind.CallStatic)
		{
			return null;
		}
		switch (call.member)
		{
			case "start":
				s_objectName = "" + call.Arg(0);
				s_methodName = "" + call.Arg(1);
				scanning = true;
				Engine.Log("[Device] " + ClassName + ".start(" + s_objectName + ", " + s_methodName + ")");
				break;
			case "stop":
				scanning = false;
				Engine.Log("[Device] " + ClassName + ".stop()");
				break;
		}
		return null;
	}
}
