// Stand-in for the Unity engine: Canvas, CanvasGroup, CanvasRenderer, ICanvasRaycastFilter and Camera.
// Nothing is drawn: these hold the values the code sets. The camera is orthographic, as the game's
// 2D scenes use it, and converts between screen pixels and world units with Screen's size. A Unity
// scene always holds a main camera; when the scene here has none, Camera.main makes one where Unity
// puts a new scene's camera (0, 0, -10).
using System.Linq;

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}

	/// <summary>Fades and locks a subtree: the UI's Selectable.IsInteractable and Button.Press look up these groups.</summary>
	public sealed class CanvasGroup : Behaviour
	{
		float m_alpha = 1f;
		public float alpha { get { return m_alpha; } set { m_alpha = Mathf.Clamp01(value); } }
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	/// <summary>The draw state of a UI graphic; its colour multiplies the graphic's own colour.</summary>
	public sealed class CanvasRenderer : Component
	{
		Color m_color = Color.white;
		public Color GetColor() { return m_color; }
		public void SetColor(Color color) { m_color = color; }
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public sealed class Camera : Behaviour
	{
		/// <summary>The first enabled camera tagged "MainCamera"; made when the scene has none.</summary>
		public static Camera main
		{
			get
			{
				Camera found = FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
				if (found != null) return found;
				GameObject go = new GameObject("Main Camera") { tag = "MainCamera" };
				go.transform.position = new Vector3(0f, 0f, -10f);
				return go.AddComponent<Camera>();
			}
		}

		/// <summary>Half the height of the view in world units.</summary>
		public float orthographicSize { get; set; } = 5f;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		float UnitsPerPixel { get { return pixelHeight == 0 ? 0f : orthographicSize * 2f / pixelHeight; } }

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float k = UnitsPerPixel;
			return new Vector3(c.x + (position.x - pixelWidth * 0.5f) * k, c.y + (position.y - pixelHeight * 0.5f) * k, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = transform.position;
			float k = UnitsPerPixel;
			if (k == 0f) return new Vector3(pixelWidth * 0.5f, pixelHeight * 0.5f, position.z - c.z);
			return new Vector3((position.x - c.x) / k + pixelWidth * 0.5f, (position.y - c.y) / k + pixelHeight * 0.5f, position.z - c.z);
		}
	}
}
