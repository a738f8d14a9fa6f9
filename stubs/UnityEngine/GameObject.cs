// Stands in for Unity's UnityEngine.GameObject. A placeholder object (scene root, serialized reference,
// prefab from Resources) hands out a blank component of whatever type GetComponent asks for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_placeholder;
		internal bool m_asset;
		internal EngineLoop.SceneData m_scene;

		public GameObject() : this("New Game Object") {}
		public GameObject(string name) : this(name, null) {}
		public GameObject(string name, params Type[] components) : this(name, false, false)
		{
			if (components != null)
				foreach (Type t in components)
					AddComponent(t);
		}

		internal GameObject(string name, bool rectTransform, bool asset)
		{
			this.name = name;
			m_asset = asset;
			Transform t = rectTransform ? new RectTransform() : new Transform();
			t.m_gameObject = this;
			m_components.Add(t);
			EngineLoop.Register(this);
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy { get { return !m_asset && !m_destroyed && m_activeSelf && (transform.m_parent == null || transform.m_parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			m_activeSelf = value;
			EngineLoop.Refresh(this, true);
		}

		/// <summary>
		/// The whole name must match exactly, so a name containing '/' is not read as a hierarchy
		/// path, as Unity reads it.
		/// </summary>
		public static GameObject Find(string name)
		{
			return EngineLoop.FindAll<GameObject>().Find(g => g.name == name);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && Find(rc.m_Type0) == null)
					AddComponent(rc.m_Type0);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(transform is RectTransform))
					transform.ReplaceWithRect();
				return transform;
			}
			Component c;
			EngineLoop.s_suspend++;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
				c.m_gameObject = this;
				m_components.Add(c);
				EngineLoop.Added(c);
				if (m_placeholder)
					EngineLoop.FillSerialized(c);
			}
			finally { EngineLoop.s_suspend--; }
			EngineLoop.Refresh(this, true);
			return c;
		}

		internal Component Find(Type type)
		{
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		Component FindOrBlank(Type type)
		{
			Component c = Find(type);
			if (c == null && m_placeholder && EngineLoop.CanBlank(type))
				c = AddComponent(type);
			return c;
		}

		public T GetComponent<T>() { return FindOrBlank(typeof(T)) is T t ? t : default(T); }
		public Component GetComponent(Type type) { return FindOrBlank(type); }

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in m_components.ToArray())
				if (!c.m_destroyed && c is T t)
					list.Add(t);
			// On a placeholder with no matching component, this adds and returns one blank
			// component, where Unity gives an empty array.
			if (list.Count == 0 && FindOrBlank(typeof(T)) is T blank)
				list.Add(blank);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var found = GetComponentsInChildren<T>(includeInactive);
			if (found.Length > 0) return found[0];
			// When nothing is found here or below, a placeholder can add and return a blank
			// component of its own, where Unity returns null.
			return FindOrBlank(typeof(T)) is T t ? t : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy && !go.m_asset) return;
			foreach (Component c in go.m_components)
				if (!c.m_destroyed && c is T t)
					list.Add(t);
			foreach (Transform child in go.transform.m_children)
				Collect(child.gameObject, includeInactive, list);
		}
	}
}
