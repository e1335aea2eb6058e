/*
 * Groups plain structs for Graph API friend and user-info responses, with fields named in the
 * response's lowercase underscore style, such as total_count and is_silhouette.
 */
namespace Game.VO
{
	/// <summary>
	/// Facebook Graph APIのレスポンスを表す定義
	/// </summary>
	public static class FacebookResponseDataElements
	{
		public struct FriendData
		{
			public string id;
			public string name;
			public FacebookResponseDataElements.Picture picture;
		}

		public struct FriendsSummary
		{
			public int total_count;
		}

		public struct Picture
		{
			public FacebookResponseDataElements.PictureData data;
		}

		public struct PictureData
		{
			public bool is_silhouette;
			public string url;
		}
		public struct ResponseFriends
		{
			/// <summary>
			/// Each friend entry nests a Picture, which wraps PictureData holding the url and
			/// silhouette flag.
			/// </summary>
			public FacebookResponseDataElements.FriendData[] data;
			public FacebookResponseDataElements.FriendsSummary summary;
		}

		public struct ResponseUserInfo
		{
			public FacebookResponseDataElements.Picture picture;
			public string name;
			public string id;
		}

	}
}
