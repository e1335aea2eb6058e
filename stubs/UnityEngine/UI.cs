// Stand-in for the Unity engine: UnityEngine.UI (graphics, Text, Image, Button, Slider, ScrollRect,
// Dropdown, InputField, layout components, RectMask2D, VertexHelper). Nothing is drawn or laid out:
// the components hold the values the code gives them, and their events call real listeners (setting
// Dropdown.value, Slider.value or InputField.text fires onValueChanged when the value changes, as in
// Unity). The host presses a Button with Button.Press and types into an InputField with
// InputField.SimulateTyping. Text measures itself simply: a wide (CJK) character is fontSize wide,
// a narrow one half of it, a line fontSize * lineSpacing high.
// A ScrollRect whose viewport or content is null (a blank from a placeholder prefab) gets blank
// "Viewport" and "Content" children when asked for them, as the prefab would have held them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>The mesh a graphic builds; nothing draws it here.</summary>
	public class VertexHelper : IDisposable
	{
		readonly List<Vector3> m_positions = new List<Vector3>();
		readonly List<int> m_indices = new List<int>();
		public void Clear() { m_positions.Clear(); m_indices.Clear(); }
		public void AddVert(Vector3 position, Color color, Vector2 uv0) { m_positions.Add(position); }
		public void AddTriangle(int idx0, int idx1, int idx2) { m_indices.Add(idx0); m_indices.Add(idx1); m_indices.Add(idx2); }
		public void Dispose() { Clear(); }
	}

	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		Color m_color = Color.white;

		public virtual Color color { get { return m_color; } set { m_color = value; SetVerticesDirty(); } }
		public virtual bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		/// <summary>The nearest enabled Canvas on this object or above it.</summary>
		public Canvas canvas
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Canvas c = t.gameObject.GetComponents<Canvas>().FirstOrDefault(x => x.isActiveAndEnabled);
					if (c != null) return c;
				}
				return null;
			}
		}

		// Nothing is drawn, so there is no rebuild to schedule.
		public virtual void SetVerticesDirty() { }

		/// <summary>Builds the graphic's mesh: a quad over the rect, tinted with color.</summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = rectTransform.rect;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), color, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(r.xMin, r.yMax), color, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMax), color, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMin), color, new Vector2(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}
		/// <summary>The old (Unity 5.1) form, kept for subclasses that still override it.</summary>
		[Obsolete("Use OnPopulateMesh(VertexHelper vh) instead.", false)]
		protected virtual void OnPopulateMesh(Mesh m) { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		static readonly Regex s_richTextTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>");
		string m_text = string.Empty;

		public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; SetVerticesDirty(); } }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;

		string[] Lines()
		{
			string shown = supportRichText ? s_richTextTag.Replace(m_text, "") : m_text;
			return shown.Split('\n');
		}
		static float Em(char c) { return c < 0x1100 || (c >= 0xFF61 && c <= 0xFFDC) ? 0.5f : 1f; }

		/// <summary>Width of the longest line: fontSize per wide character, half of it per narrow one.</summary>
		public virtual float preferredWidth { get { return Lines().Max(l => l.Sum(Em)) * fontSize; } }

		/// <summary>Called when the font's glyph texture changed: the text would be rebuilt.</summary>
		public void FontTextureChanged() { SetVerticesDirty(); }
	}

	public class Image : MaskableGraphic
	{
		float m_fillAmount = 1f;
		public Sprite sprite { get; set; }
		public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		/// <summary>interactable, and no CanvasGroup above says otherwise (as in Unity).</summary>
		public virtual bool IsInteractable() { return interactable && GroupsAllow(g => g.interactable); }

		/// <summary>Whether every enabled CanvasGroup from here up (to one that ignores its parents) allows it.</summary>
		internal bool GroupsAllow(Func<CanvasGroup, bool> allows)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool ignoreParents = false;
				foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!allows(g)) return false;
					ignoreParents |= g.ignoreParentGroups;
				}
				if (ignoreParents) break;
			}
			return true;
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent m_onClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_onClick; } set { m_onClick = value; } }

		/// <summary>
		/// A tap on the button (for the host; not a Unity member): calls onClick when Unity would, that is
		/// when the button is active and enabled, interactable, and no CanvasGroup above blocks touches.
		/// Returns whether it did.
		/// </summary>
		public bool Press()
		{
			if (!IsActive() || !IsInteractable() || !GroupsAllow(g => g.blocksRaycasts)) return false;
			onClick.Invoke();
			return true;
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }

		float m_maxValue = 1f, m_value;
		SliderEvent m_onValueChanged = new SliderEvent();

		public float maxValue { get { return m_maxValue; } set { m_maxValue = value; Set(m_value, true); } }
		/// <summary>Kept within [0, maxValue]; a change fires onValueChanged.</summary>
		public float value { get { return m_value; } set { Set(value, true); } }

		void Set(float input, bool sendCallback)
		{
			float v = Mathf.Clamp(input, Math.Min(0f, m_maxValue), Math.Max(0f, m_maxValue));
			if (m_value == v) return;
			m_value = v;
			if (sendCallback) m_onValueChanged.Invoke(v);
		}
	}

	public class Dropdown : Selectable
	{
		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public string text { get; set; }
		}
		public class DropdownEvent : UnityEvent<int> { }

		List<OptionData> m_options = new List<OptionData>();
		int m_value;
		DropdownEvent m_onValueChanged = new DropdownEvent();

		public List<OptionData> options { get { return m_options; } set { m_options = value; RefreshShownValue(); } }
		public DropdownEvent onValueChanged { get { return m_onValueChanged; } set { m_onValueChanged = value; } }
		/// <summary>The label showing the chosen option (null unless set).</summary>
		public Text captionText { get; set; }

		/// <summary>The chosen option. Setting another one (kept within the options) fires onValueChanged; with no options nothing changes.</summary>
		public int value
		{
			get { return m_value; }
			set
			{
				if (value == m_value || m_options.Count == 0) return;
				m_value = Mathf.Clamp(value, 0, m_options.Count - 1);
				RefreshShownValue();
				m_onValueChanged.Invoke(m_value);
			}
		}

		public void RefreshShownValue()
		{
			if (captionText == null) return;
			captionText.text = m_value >= 0 && m_value < m_options.Count ? m_options[m_value].text ?? "" : "";
		}
		/// <summary>As Unity 5's Dropdown: the chosen index stays (setting it again to the same option fires nothing).</summary>
		public void ClearOptions() { m_options.Clear(); RefreshShownValue(); }
	}

	public class InputField : Selectable
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }

		string m_text = string.Empty;
		OnChangeEvent m_onValueChanged = new OnChangeEvent();
		SubmitEvent m_onEndEdit = new SubmitEvent();

		/// <summary>The most characters the field takes; 0 means no limit.</summary>
		public int characterLimit { get; set; }
		/// <summary>The label showing the text (null unless set).</summary>
		public Text textComponent { get; set; }

		/// <summary>A change (cut to characterLimit) fires onValueChanged, as in Unity; onEndEdit fires only when editing ends.</summary>
		public string text
		{
			get { return m_text; }
			set
			{
				string v = value ?? string.Empty;
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == m_text) return;
				m_text = v;
				if (textComponent != null) textComponent.text = v;
				m_onValueChanged.Invoke(v);
			}
		}

		/// <summary>
		/// The user types into the field and finishes editing (for the host; not a Unity member): sets
		/// text, which fires onValueChanged, then fires onEndEdit. Does nothing and returns false when the
		/// field is not active and interactable.
		/// </summary>
		public bool SimulateTyping(string text)
		{
			if (!IsActive() || !IsInteractable()) return false;
			this.text = text;
			m_onEndEdit.Invoke(m_text);
			return true;
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		RectTransform m_content, m_viewport;
		ScrollRectEvent m_onValueChanged = new ScrollRectEvent();
		bool m_dragging, m_hasPrevPosition;
		Vector2 m_prevPosition;

		public RectTransform content { get { if (m_content == null) MakeBlanks(); return m_content; } set { m_content = value; } }
		public RectTransform viewport { get { if (m_viewport == null) MakeBlanks(); return m_viewport; } set { m_viewport = value; } }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public float decelerationRate { get; set; } = 0.135f;
		public Vector2 velocity { get; set; }

		void MakeBlanks()
		{
			if (m_viewport == null) m_viewport = Blank("Viewport", transform, ((RectTransform)transform).sizeDelta);
			if (m_content == null) m_content = Blank("Content", m_viewport, m_viewport.sizeDelta);
		}
		static RectTransform Blank(string name, Transform parent, Vector2 size)
		{
			GameObject go = new GameObject(name) { isPlaceholder = true };
			go.transform.SetParent(parent, false);
			RectTransform rt = (RectTransform)go.transform;
			rt.sizeDelta = size;
			return rt;
		}

		// The content's and the view's rects in the view's space.
		RectTransform ViewRect { get { return m_viewport != null ? m_viewport : (RectTransform)transform; } }
		Rect ContentBounds()
		{
			Vector3[] corners = new Vector3[4];
			content.GetWorldCorners(corners);
			Vector3 a = ViewRect.InverseTransformPoint(corners[0]), b = ViewRect.InverseTransformPoint(corners[2]);
			return new Rect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
		}

		float GetNormalized(int axis)
		{
			Rect c = ContentBounds(), v = ViewRect.rect;
			float cMin = axis == 0 ? c.xMin : c.yMin, vMin = axis == 0 ? v.xMin : v.yMin;
			float hidden = axis == 0 ? c.width - v.width : c.height - v.height;
			if (hidden <= 0f) return vMin > cMin ? 1f : 0f;
			return (vMin - cMin) / hidden;
		}
		void SetNormalized(float value, int axis)
		{
			Rect c = ContentBounds(), v = ViewRect.rect;
			float cMin = axis == 0 ? c.xMin : c.yMin, vMin = axis == 0 ? v.xMin : v.yMin;
			float hidden = axis == 0 ? c.width - v.width : c.height - v.height;
			float shift = vMin - value * hidden - cMin;
			if (Math.Abs(shift) <= 0.01f) return;
			Vector3 p = content.localPosition;
			if (axis == 0) p.x += shift; else p.y += shift;
			content.localPosition = p;
			Vector2 vel = velocity;
			if (axis == 0) vel.x = 0f; else vel.y = 0f;
			velocity = vel;
		}

		/// <summary>0 shows the bottom of the content, 1 its top.</summary>
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
		public Vector2 normalizedPosition
		{
			get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
			set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData == null || !IsActive()) return;
			m_dragging = true;
			velocity = Vector2.zero;
		}
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (eventData == null || !m_dragging || !IsActive()) return;
			Vector2 p = content.anchoredPosition, d = eventData.delta;
			content.anchoredPosition = new Vector2(horizontal ? p.x + d.x : p.x, vertical ? p.y + d.y : p.y);
		}
		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData == null) return;
			m_dragging = false;
		}

		// As in Unity, onValueChanged reports a moved content once a frame, after the frame's updates.
		void LateUpdate()
		{
			if (m_content == null) return;
			Vector2 p = m_content.anchoredPosition;
			if (m_hasPrevPosition && p != m_prevPosition) m_onValueChanged.Invoke(normalizedPosition);
			m_prevPosition = p;
			m_hasPrevPosition = true;
		}
	}

	public class LayoutElement : UIBehaviour
	{
		/// <summary>-1: not set, as in Unity.</summary>
		public float minWidth { get; set; } = -1f;
		public float minHeight { get; set; } = -1f;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class ContentSizeFitter : UIBehaviour
	{
	}

	public class RectMask2D : UIBehaviour
	{
		/// <summary>The mask's rect in the space of the canvas above it (world space when there is none).</summary>
		public Rect canvasRect
		{
			get
			{
				Vector3[] corners = new Vector3[4];
				((RectTransform)transform).GetWorldCorners(corners);
				Canvas canvas = GetComponentInParent<Canvas>();
				Vector3 a = corners[0], b = corners[2];
				if (canvas != null) { a = canvas.transform.InverseTransformPoint(a); b = canvas.transform.InverseTransformPoint(b); }
				return new Rect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
			}
		}
	}
}
