using UnityEngine;
using Core;

namespace Game.Lib
{
	public class GameObjectUtils : MonoBehaviour
	{

	}

}
