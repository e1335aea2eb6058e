// Stand-in for the Unity engine: GameObject, a named node that holds components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_dontDestroyOnLoad;
		internal bool m_isAsset;
		/// <summary>A blank prefab placeholder: GetComponent adds the component that the real prefab would hold.</summary>
		public bool isPlaceholder;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Engine.Register(this);
			// Every object starts with a RectTransform here, where Unity gives objects outside UI
			// a plain Transform. Code that looks for a RectTransform therefore finds one on every
			// object.
			AddComponentInternal(typeof(RectTransform));
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.m_activeSelf) return false;
				return !m_destroyed;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool before = activeInHierarchy;
			m_activeSelf = value;
			bool after = activeInHierarchy;
			if (before != after) Engine.ActivationChanged(this, after);
		}

		/// <summary>
		/// The comparison is plain string equality, and the tag setter accepts any string. Unity
		/// reports a tag that is not defined in the project's tag list as an error.
		/// </summary>
		public bool CompareTag(string t) { return tag == t; }

		internal Component AddComponentInternal(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.name = null;
			c.m_gameObject = this;
			m_components.Add(c);
			Engine.Register(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				RequireComponent r = (RequireComponent)a;
				foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			}
			Component c = AddComponentInternal(type);
			Engine.Added(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		Component FindComponent(Type type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(Type type)
		{
			Component found = FindComponent(type);
			if (found != null) return found;
			if (isPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
			{
				// A blank added earlier for a base type (say BasePopup) stood for the script the
				// prefab held: it becomes the asked type, keeping what was set on it.
				Component stand = m_components.FirstOrDefault(b => b.m_placeholderAdded && !b.m_destroyed && b.GetType().IsAssignableFrom(type));
				if (stand != null) return Engine.Replace(stand, type);
				Component c = AddComponent(type);
				c.m_placeholderAdded = true;
				Engine.FillInspectorFields(c);
				return c;
			}
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			return m_components.FirstOrDefault(c => !c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type));
		}

		public Component[] GetComponents(Type type) { return m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			// Only the blank root asked gains the component, once none is found below it.
			return FindInChildren(type, includeInactive) ?? GetComponent(type);
		}
		Component FindInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			Component c = FindComponent(type);
			if (c != null) return c;
			foreach (Transform child in transform)
			{
				c = child.gameObject.FindInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)));
			foreach (Transform child in transform) child.gameObject.CollectInChildren(type, includeInactive, list);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.FindComponent(type);
				if (c != null) return c;
			}
			return GetComponent(type);
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			// Components of an inactive object still receive the message here, where Unity's
			// SendMessage is not delivered to inactive objects. Disabled behaviours receive it in
			// both.
			foreach (Component c in m_components.ToArray())
				if (c is MonoBehaviour mb && !c.m_destroyed) received |= Engine.Invoke(mb, methodName, value, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Engine.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject root in Engine.RootObjects())
					if (root.name == parts[0] && root.activeInHierarchy)
					{
						Transform found = root.transform.Find(parts[1]);
						if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
					}
				return null;
			}
			return Engine.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.AllGameObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		/// <summary>
		/// Unity's RequireComponent also has constructors taking two and three types. Here only the
		/// one-type form exists, so m_Type1 and m_Type2 stay null unless set as named arguments.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
