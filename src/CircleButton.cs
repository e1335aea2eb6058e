/*
 * Accepts raycasts only when the screen point lies within m_radius of the button's transform
 * position.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircleButton : Button, ICanvasRaycastFilter
{

	[SerializeField]
	private float m_radius = 50;

	public bool IsRaycastLocationValid (Vector2 sp, Camera eventCamera)
	{
		return Vector2.Distance (sp, transform.position) < m_radius;
	}
}
