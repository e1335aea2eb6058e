/*
 * Read access to a profile master entry: its code, prefab path and asset bundle name.
 */
namespace Game.VO
{
	public interface IUserProfileMasterVO
	{
		int GetCode();

		string GetPrefabPath();

        string GetAssetBundleName();
	}
}
