/*
 * Holds a friend's name, id and picture URL, built from either a plain Data struct or a social
 * friend entry, plus per-shop progress keyed by shop code.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.VO
{
	public class FriendVO
	{
		public struct Data
		{
			public string		name;
			public string		facebook_id;
			public string		image;
		}
		
		public struct ShopProgressData
		{
			public string		facebook_id;
			public int			level;
			public int			last_login;
		}
		
		private FriendVO.Data m_data;
		private Dictionary<int, ShopProgressData> m_shopProgress = new Dictionary<int, ShopProgressData>();
		private int m_lastLoginAt;
		
		public FriendVO( FriendVO.Data data )
		{
			m_data = data;
		}

		public FriendVO( FacebookResponseDataElements.FriendData data )
		{
			m_data.name 		= data.name;
			m_data.facebook_id	= data.id;
			m_data.image 		= data.picture.data.url;
		}

		public string GetName()
		{
			return m_data.name;
		}

		public string GetFacebookId()
		{
			return m_data.facebook_id;
		}
		
		public int GetLastLogin()
		{
			return m_lastLoginAt;
		}

		public string GetFaceImageUrl()
		{
			return m_data.image;
		}
		
		public int GetShopLevel( int shopCode )
		{
			return GetShopProgress( shopCode ).level;
		}

		public void SetShopProgress( int shopCode, ShopProgressData progress )
		{
			// Progress carrying a different id is ignored; accepted progress replaces any earlier
			// entry for that shop and sets the last login from it.
			if( progress.facebook_id != GetFacebookId() ){ return; }
			m_shopProgress[shopCode] = progress;
			m_lastLoginAt = progress.last_login;
		}
		
		public ShopProgressData GetShopProgress( int shopCode )
		{
			ShopProgressData progress;
			// A missing shop code leaves the default struct, so GetShopLevel returns 0 for a shop
			// with no progress.
			m_shopProgress.TryGetValue( shopCode, out progress );

			return progress;
		}
	}
}
