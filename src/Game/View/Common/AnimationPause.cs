/*
 * Pauses and resumes an Animator by setting its speed to 0 or 1.
 */
using UnityEngine;

using Game.Common;

namespace Game.View.Common
{
	public class AnimationPause : MyMonoBehaviour
	{
		[SerializeField] private Animator m_animator = null;
		public void Pause()
		{
			m_animator.speed = 0;
		}
		public void Restart()
		{
			m_animator.speed = 1;
		}
	}
}
