// Stand-in for the Unity engine: UnityEngine.EventSystems (UIBehaviour, the event data, the pointer
// handler interfaces, EventSystem). No finger touches a screen here: the host's commands are the
// user's hand, so EventSystem reports no pointer over any object. A Unity scene with UI always holds
// an EventSystem; when the scene here has none, EventSystem.current makes one.
using System.Linq;

namespace UnityEngine.EventSystems
{
	/// <summary>Base of the UI components: the messages Unity sends, as protected virtual methods.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		/// <summary>Screen position in pixels from the bottom left.</summary>
		public Vector2 position { get; set; }
		/// <summary>Movement since the last event.</summary>
		public Vector2 delta { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem s_current;

		/// <summary>The scene's event system; made (as the scene would hold it) when the scene has none.</summary>
		public static EventSystem current
		{
			get
			{
				if (s_current == null || !s_current.isActiveAndEnabled)
					s_current = FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled)
						?? new GameObject("EventSystem").AddComponent<EventSystem>();
				return s_current;
			}
			set { s_current = value; }
		}

		/// <summary>No pointer (finger or mouse) is ever over the UI here.</summary>
		public bool IsPointerOverGameObject() { return false; }

		protected override void OnEnable() { s_current = this; }
		protected override void OnDisable() { if (s_current == this) s_current = null; }
	}
}
