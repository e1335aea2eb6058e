// Stand-in for the Unity engine: renderers, particle systems and 2D physics. Nothing is drawn here:
// renderers hold what they are told (sorting, sprite, color, material), a particle system keeps its
// play state. Physics2D queries the active, enabled colliders of the scene: a BoxCollider2D is its
// size (times the scale) around its position plus offset; a blank Collider2D has no shape and is
// never hit. Where several are hit, the one nearest along the ray wins, then the one made last.
using System.Linq;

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
		/// <summary>How far along the ray from origin the shape begins (0 inside it), or null when the ray misses it.</summary>
		internal virtual float? Enter(Vector2 origin, Vector2 direction) { return null; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);
		public Vector2 offset { get; set; }

		internal override float? Enter(Vector2 origin, Vector2 direction)
		{
			Vector3 p = transform.position, k = transform.lossyScale;
			Vector2 half = new Vector2(size.x * System.Math.Abs(k.x) * 0.5f, size.y * System.Math.Abs(k.y) * 0.5f);
			Vector2 c = new Vector2(p.x + offset.x * k.x, p.y + offset.y * k.y);
			float near = 0f, far = float.MaxValue;
			float[] o = { origin.x - c.x, origin.y - c.y }, d = { direction.x, direction.y }, h = { half.x, half.y };
			for (int i = 0; i < 2; i++)
			{
				if (d[i] == 0f) { if (System.Math.Abs(o[i]) > h[i]) return null; continue; }
				float a = (-h[i] - o[i]) / d[i], b = (h[i] - o[i]) / d[i];
				near = System.Math.Max(near, System.Math.Min(a, b));
				far = System.Math.Min(far, System.Math.Max(a, b));
			}
			return near <= far ? near : (float?)null;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point) { return First(point, Vector2.zero); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D { collider = First(origin, direction) }; }

		static Collider2D First(Vector2 origin, Vector2 direction)
		{
			return Engine.AllComponents().OfType<Collider2D>().Where(c => c.isActiveAndEnabled)
				.Select((c, i) => new { c, i, at = c.Enter(origin, direction) }).Where(x => x.at.HasValue)
				.OrderBy(x => x.at.Value).ThenByDescending(x => x.i).Select(x => x.c).FirstOrDefault();
		}
	}
}
