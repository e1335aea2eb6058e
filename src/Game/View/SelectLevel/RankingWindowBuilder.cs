/*
 * Chooses the friend ranking popup when online and the Facebook login popup otherwise, returning
 * its GameObject or null.
 */
using UnityEngine;

namespace Game.View.SelectLevel
{
	public class RankingWindowBuilder
	{
		public static GameObject Build(bool isOnline)
		{
			GameObject go = null;
			if (isOnline)
			{
				go = FriendRankingWindow.Build();
			}
			else
			{
				go = FaceBookLogin.Build();
			}
			if (go == null)
			{
				return null;
			}
			return go;
		}
	}
}
