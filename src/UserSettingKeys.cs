/*
 * Key strings for stored user settings. Each value is the class name, a dot and the constant's own
 * name, so no two keys collide.
 */
using UnityEngine;

/// <summary>
/// ユーザー設定系のキー
/// </summary>
public static class UserSettingKeys
{
	public const string DOWNLOADED_MASTERS = "UserSettingKeys.DOWNLOADED_MASTERS";
	public const string SAVED_VERSION = "UserSettingKeys.SAVED_VERSION";
	public const string INITIAL_ACTIVATION = "UserSettingKeys.INITIAL_ACTIVATION";
	public const string CONNECTION_SERVER = "UserSettingKeys.CONNECTION_SERVER";
}
