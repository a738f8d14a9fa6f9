// Stands in for the Unity player loop: the host API (scene registry, one call per frame, reset), MonoBehaviour
// messages by name, coroutines, end-of-frame destroys, Instantiate, scene loading and placeholder objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal sealed class SceneData
		{
			internal string name;
			internal bool loaded = true;
			internal SceneData(string n) { name = n; }
		}

		sealed class SceneOp { internal string name; internal LoadSceneMode mode; internal bool unload; internal AsyncOperation op; }

		const BindingFlags k_fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Raised each frame after the Update messages and coroutines (DOTween hooks it). Reset keeps its subscribers.</summary>
		public static event Action FrameTick;
		/// <summary>Raised at the end of Reset, so other stand-ins (DOTween) can clear their state.</summary>
		public static event Action OnReset;

		internal static int s_suspend;
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Animator> s_animators = new List<Animator>();
		static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		static readonly List<Object> s_pendingDestroy = new List<Object>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<SceneOp> s_sceneOps = new List<SceneOp>();
		static readonly Dictionary<string, Type[]> s_registry = new Dictionary<string, Type[]>();
		internal static readonly List<SceneData> s_scenes = new List<SceneData>();
		internal static SceneData s_active;
		static SceneData s_loading;
		internal static SceneData s_dontDestroy;
		static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

		static EngineLoop() { NewScenes(); }

		static void NewScenes()
		{
			s_dontDestroy = new SceneData("DontDestroyOnLoad");
			s_active = new SceneData("Untitled");
			s_scenes.Add(s_active);
		}

		#region Host API
		/// <summary>Adds a scene to the build list: its name and the root components it holds.</summary>
		public static void RegisterScene(string sceneName, params Type[] rootComponents)
		{
			s_registry[sceneName] = rootComponents;
		}

		/// <summary>Advances one frame by deltaTime seconds (scaled by Time.timeScale for scaled time).</summary>
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			RunSceneOps();
			foreach (MonoBehaviour mb in s_pendingStart.ToArray())
			{
				if (mb.m_destroyed) { s_pendingStart.Remove(mb); continue; }
				if (!mb.m_onEnabled) continue;
				s_pendingStart.Remove(mb);
				mb.m_started = true;
				Send(mb, "Start");
			}
			// Only Start, Update and LateUpdate are sent each frame. Unity also sends FixedUpdate
			// on a fixed time step, which this loop never calls.
			SendAll("Update");
			ResumeCoroutines(false);
			FrameTick?.Invoke();
			foreach (Animator a in s_animators.ToArray())
				if (!a.m_destroyed && a.isActiveAndEnabled)
					a.Tick();
			SendAll("LateUpdate");
			ResumeCoroutines(true);
			ProcessDestroys();
		}

		/// <summary>Destroys every object and clears scenes, registry, time and input.</summary>
		public static void Reset()
		{
			s_suspend = 0;
			foreach (GameObject go in s_objects.ToArray())
				if (go.transform.m_parent == null)
					DestroyNow(go);
			s_objects.Clear(); s_behaviours.Clear(); s_animators.Clear(); s_pendingStart.Clear(); s_pendingDestroy.Clear();
			s_coroutines.Clear(); s_sceneOps.Clear(); s_registry.Clear(); s_scenes.Clear();
			s_loading = null;
			NewScenes();
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			Application.LastOpenedURL = null;
			Random.InitState(0);
			SceneManager.ClearEvents();
			OnReset?.Invoke();
		}
		#endregion

		#region Objects and messages
		internal static void Register(GameObject go)
		{
			if (go.m_asset) return;
			go.m_scene = s_loading ?? s_active;
			s_objects.Add(go);
		}

		internal static void Added(Component c)
		{
			if (c.m_gameObject.m_asset) return;
			if (c is MonoBehaviour mb) s_behaviours.Add(mb);
			if (c is Animator a) s_animators.Add(a);
		}

		internal static List<T> FindAll<T>() where T : Object
		{
			var list = new List<T>();
			foreach (GameObject go in s_objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				if (go is T g) list.Add(g);
				foreach (Component c in go.m_components)
					if (!c.m_destroyed && c is T t) list.Add(t);
			}
			return list;
		}

		static MethodInfo Message(Type type, string name)
		{
			if (s_messages.TryGetValue((type, name), out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethod(name, k_fields, null, Type.EmptyTypes, null);
			return s_messages[(type, name)] = m;
		}

		static void Send(MonoBehaviour mb, string name)
		{
			MethodInfo m = Message(mb.GetType(), name);
			if (m == null) return;
			try
			{
				object r = m.Invoke(mb, null);
				// Any message that returns an IEnumerator is started as a coroutine here, Awake
				// and Update included. Unity does this for Start but not for Awake or Update.
				if (r is IEnumerator routine) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		static void SendAll(string name)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
				if (mb.m_started && mb.m_onEnabled && !mb.m_destroyed)
					Send(mb, name);
		}

		// Sends Awake/OnEnable/OnDisable to match each behaviour's active-and-enabled state.
		internal static void Refresh(GameObject go, bool recursive)
		{
			if (go == null || s_suspend > 0 || go.m_asset) return;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
				if (go.activeInHierarchy)
				{
					if (!mb.m_awoken) { mb.m_awoken = true; Send(mb, "Awake"); }
					if (mb.m_enabled && !mb.m_onEnabled && go.activeInHierarchy && !mb.m_destroyed)
					{
						mb.m_onEnabled = true;
						Send(mb, "OnEnable");
						if (!mb.m_startQueued) { mb.m_startQueued = true; s_pendingStart.Add(mb); }
					}
					else if (!mb.m_enabled && mb.m_onEnabled) { mb.m_onEnabled = false; Send(mb, "OnDisable"); }
				}
				else if (mb.m_onEnabled) { mb.m_onEnabled = false; Send(mb, "OnDisable"); }
			}
			if (recursive)
				foreach (Transform child in go.transform.m_children.ToArray())
					Refresh(child.gameObject, true);
		}

		internal static void QueueDestroy(Object obj)
		{
			if (!obj.m_destroyed && !s_pendingDestroy.Contains(obj)) s_pendingDestroy.Add(obj);
		}

		static void ProcessDestroys()
		{
			while (s_pendingDestroy.Count > 0)
			{
				Object[] list = s_pendingDestroy.ToArray();
				s_pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			if (obj is GameObject go)
			{
				var all = new List<GameObject>();
				Subtree(go, all);
				foreach (GameObject g in all)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour mb && mb.m_onEnabled) { mb.m_onEnabled = false; Send(mb, "OnDisable"); }
				foreach (GameObject g in all)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) Send(mb, "OnDestroy");
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_components) Forget(c);
					g.m_destroyed = true;
					s_objects.Remove(g);
				}
				go.transform.m_parent?.m_children.Remove(go.transform);
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component comp)
			{
				if (comp is MonoBehaviour mb)
				{
					if (mb.m_onEnabled) { mb.m_onEnabled = false; Send(mb, "OnDisable"); }
					if (mb.m_awoken) Send(mb, "OnDestroy");
				}
				Forget(comp);
				comp.m_gameObject.m_components.Remove(comp);
			}
			else obj.m_destroyed = true;
		}

		static void Forget(Component c)
		{
			c.m_destroyed = true;
			if (c is MonoBehaviour mb) { s_behaviours.Remove(mb); s_pendingStart.Remove(mb); StopAllCoroutines(mb); }
			if (c is Animator a) s_animators.Remove(a);
		}

		static void Subtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.m_children) Subtree(child.gameObject, list);
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// A child object moves its whole root to DontDestroyOnLoad here, while Unity accepts
			// only root objects and warns for a child.
			if (go != null) go.transform.root.gameObject.m_scene = s_dontDestroy;
		}
		#endregion

		#region Instantiate
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object o = original.CloneRaw();
				o.ResetClone();
				o.name = original.name + "(Clone)";
				return o;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			s_suspend++;
			try
			{
				root = CopyTree(src, map);
				root.name = src.name + "(Clone)";
				foreach (Object clone in map.Values)
					if (clone is Component cc && !(cc is Transform))
						Remap(cc, map);
				root.m_scene = parent != null ? parent.root.gameObject.m_scene : s_active;
				if (parent != null) root.transform.SetParent(parent, worldPositionStays);
			}
			finally { s_suspend--; }
			Refresh(root, true);
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, src.transform is RectTransform, false);
			go.m_activeSelf = src.m_activeSelf;
			go.m_placeholder = src.m_placeholder;
			go.transform.CopyFrom(src.transform);
			map[src] = go;
			map[src.transform] = go.transform;
			for (int i = 1; i < src.m_components.Count; i++)
			{
				Component c = (Component)src.m_components[i].CloneRaw();
				c.ResetClone();
				c.m_gameObject = go;
				go.m_components.Add(c);
				Added(c);
				map[src.m_components[i]] = c;
			}
			foreach (Transform child in src.transform.m_children)
			{
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.m_parent = go.transform;
				go.transform.m_children.Add(cc.transform);
			}
			return go;
		}

		// Shallow field copy, with references into the cloned hierarchy pointing at the clones.
		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			// A UnityEvent field on the clone is replaced by a new, empty one, so the clone has no
			// listeners. Unity's Instantiate keeps the persistent listeners set in the Inspector.
			for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(k_fields))
				{
					object v = f.GetValue(c);
					if (v is Object o) { if (map.TryGetValue(o, out Object n)) f.SetValue(c, n); }
					else if (v is UnityEventBase) f.SetValue(c, Activator.CreateInstance(v.GetType()));
					else if (v is Array arr) f.SetValue(c, MapList((IList)arr.Clone(), map));
					else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(c, MapList((IList)Activator.CreateInstance(v.GetType(), list), map));
				}
		}

		static IList MapList(IList list, Dictionary<Object, Object> map)
		{
			for (int i = 0; i < list.Count; i++)
				if (list[i] is Object o && map.TryGetValue(o, out Object n)) list[i] = n;
			return list;
		}
		#endregion

		#region Placeholders
		internal static bool CanBlank(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters;
		}

		internal static GameObject PlaceholderObject(string name, bool rect, bool asset)
		{
			var go = new GameObject(name, rect, asset);
			go.m_placeholder = true;
			return go;
		}

		// Fills a blank component's serialized references with placeholders, children of its object.
		internal static void FillSerialized(Component c)
		{
			for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(k_fields))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (f.GetValue(c) != null) continue;
					object v = Blank(c, f.FieldType, f.Name);
					if (v != null) f.SetValue(c, v);
				}
		}

		static object Blank(Component owner, Type ft, string fieldName)
		{
			if (ft == typeof(string)) return "";
			if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
			if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
			{
				if (!CanBlank(ft) && ft != typeof(GameObject)) return null;
				// A game type already on this object or above is reused, which ends reference cycles.
				if (ft.Assembly != typeof(Object).Assembly)
					for (Transform t = owner.transform; t != null; t = t.m_parent)
						if (t.gameObject.Find(ft) is Component existing) return existing;
				if (Depth(owner.transform) > 12) return null;
				string name = fieldName.StartsWith("m_") ? fieldName.Substring(2) : fieldName.TrimStart('_');
				GameObject child = PlaceholderObject(name, owner.transform is RectTransform || ft == typeof(RectTransform), owner.gameObject.m_asset);
				child.transform.SetParent(owner.transform, false);
				if (ft == typeof(GameObject)) return child;
				return child.AddComponent(ft);
			}
			if (typeof(Object).IsAssignableFrom(ft)) return Resources.Placeholder(ft, fieldName);
			if (ft.IsClass && !ft.IsAbstract && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(ft);
			return null;
		}

		static int Depth(Transform t) { int d = 0; for (; t != null; t = t.m_parent) d++; return d; }
		#endregion

		#region Scenes
		internal static AsyncOperation QueueScene(string name, LoadSceneMode mode, bool unload)
		{
			var op = new AsyncOperation();
			s_sceneOps.Add(new SceneOp { name = name, mode = mode, unload = unload, op = op });
			return op;
		}

		static void RunSceneOps()
		{
			SceneOp[] ops = s_sceneOps.ToArray();
			s_sceneOps.Clear();
			foreach (SceneOp op in ops)
			{
				if (op.unload)
				{
					SceneData sd = s_scenes.Find(s => s.name == op.name);
					if (sd == null || s_scenes.Count == 1) Debug.LogError("Cannot unload scene " + op.name);
					else Unload(sd);
				}
				else Load(op.name, op.mode);
				op.op.Complete();
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (!s_registry.TryGetValue(name, out Type[] roots))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (mode == LoadSceneMode.Single)
				foreach (SceneData old in s_scenes.ToArray()) Unload(old);
			var sd = new SceneData(name);
			s_scenes.Add(sd);
			if (mode == LoadSceneMode.Single || s_active == null || !s_active.loaded) s_active = sd;
			var created = new List<GameObject>();
			s_loading = sd;
			s_suspend++;
			try
			{
				foreach (Type t in roots)
				{
					GameObject go = PlaceholderObject(t.Name, false, false);
					go.AddComponent(t);
					created.Add(go);
				}
			}
			finally { s_suspend--; s_loading = null; }
			foreach (GameObject go in created) Refresh(go, true);
			SceneManager.RaiseLoaded(new Scene(sd), mode);
		}

		static void Unload(SceneData sd)
		{
			s_scenes.Remove(sd);
			foreach (GameObject go in s_objects.ToArray())
				if (go.transform.m_parent == null && go.m_scene == sd)
					DestroyNow(go);
			sd.loaded = false;
			if (s_active == sd) s_active = s_scenes.Count > 0 ? s_scenes[s_scenes.Count - 1] : null;
		}

		internal static List<GameObject> Roots(SceneData sd)
		{
			return s_objects.FindAll(g => g.transform.m_parent == null && g.m_scene == sd);
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogErrorFormat("Coroutine couldn't be started because the the game object '{0}' is inactive!", owner.name);
				return null;
			}
			var c = new Coroutine { m_owner = owner };
			c.m_stack.Push(routine);
			s_coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutine(Coroutine c) { if (c != null) Finish(c); }

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
				if (ReferenceEquals(c.m_owner, owner)) Finish(c);
		}

		static void Finish(Coroutine c)
		{
			c.m_done = true;
			s_coroutines.Remove(c);
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_done)
			{
				IEnumerator top = c.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (c.m_done) return;
				if (!more)
				{
					c.m_stack.Pop();
					if (c.m_stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				c.m_frame = Time.frameCount;
				c.m_wait = y;
				switch (y)
				{
					case WaitForSeconds w: c.m_until = Time.time + w.m_Seconds; return;
					case YieldInstruction _: return;
					case IEnumerator e: c.m_stack.Push(e); continue;
					default: return;
				}
			}
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done) continue;
				if (c.m_owner == null || !c.m_owner.gameObject.activeInHierarchy) { Finish(c); continue; }
				bool ready;
				if (c.m_wait is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame || c.m_frame >= Time.frameCount) ready = false;
				else if (c.m_wait is WaitForSeconds) ready = Time.time >= c.m_until;
				else if (c.m_wait is Coroutine other) ready = other.m_done;
				else if (c.m_wait is AsyncOperation op) ready = op.isDone;
				else ready = true;
				if (ready) Advance(c);
			}
		}
		#endregion
	}
}
