// Stands in for Unity's UnityEngine.Object, Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;

namespace UnityEngine
{
	public enum HideFlags { DontSave = 52 }

	public class Object
	{
		static int s_nextId;
		int m_id = ++s_nextId;
		string m_name = "";
		internal bool m_destroyed;

		/// <summary>
		/// Reading or setting the name of a destroyed object works in this stub; Unity throws a
		/// MissingReferenceException instead.
		/// </summary>
		public virtual string name { get { return m_name; } set { m_name = value; } }
		public HideFlags hideFlags { get; set; }

		internal Object CloneRaw() { return (Object)MemberwiseClone(); }
		internal virtual void ResetClone() { m_id = ++s_nextId; m_destroyed = false; }

		static bool IsGone(Object o) { return o is null || o.m_destroyed; }
		public static bool operator ==(Object a, Object b) { return IsGone(a) || IsGone(b) ? IsGone(a) && IsGone(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsGone(o); }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_destroyed); }
		public override int GetHashCode() { return m_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { if (obj is not null) EngineLoop.QueueDestroy(obj); }
		public static void DontDestroyOnLoad(Object target) { EngineLoop.DontDestroyOnLoad(target); }

		public static T Instantiate<T>(T original) where T : Object { return (T)EngineLoop.Clone(original, null, true); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)EngineLoop.Clone(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)EngineLoop.Clone(original, parent, worldPositionStays); }

		public static T[] FindObjectsOfType<T>() where T : Object { return EngineLoop.FindAll<T>().ToArray(); }
		public static T FindObjectOfType<T>() where T : Object { var all = EngineLoop.FindAll<T>(); return all.Count > 0 ? all[0] : null; }
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken, m_started, m_onEnabled, m_startQueued;

		internal override void ResetClone() { base.ResetClone(); m_awoken = m_started = m_onEnabled = m_startQueued = false; }

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject?.transform; } }
		public override string name { get { return m_gameObject?.name; } set { m_gameObject.name = value; } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set { if (m_enabled == value) return; m_enabled = value; EngineLoop.Refresh(m_gameObject, false); }
		}

		public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }
		public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutine(routine); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}
}
