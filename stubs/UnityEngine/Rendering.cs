// Stand-in for the Unity engine: renderers, particle systems and 2D physics. Nothing is drawn and
// nothing collides here: renderers hold what they are told (sorting, sprite, color, material), a
// particle system keeps its play state, and a physics query finds no collider (placeholder colliders
// have no shape), so Physics2D.OverlapPoint gives null and Raycast a hit whose collider is null.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		Material m_material;
		/// <summary>The renderer's own material (a blank one until set).</summary>
		public Material material
		{
			get { return m_material ?? (m_material = new Material { name = "Default (Instance)" }); }
			set { m_material = value; }
		}
	}

	/// <summary>A material: a blank placeholder (no shader is run here).</summary>
	public class Material : Object
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Collider2D : Behaviour
	{
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point) { return null; }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D(); }
	}
}
