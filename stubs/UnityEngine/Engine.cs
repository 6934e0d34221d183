// Stand-in for the Unity player's runtime: the frame loop (Start, Update, coroutines, Invoke, LateUpdate,
// OnGUI, end of frame, Destroy), component creation, Instantiate and message dispatch. The stand-in
// player and tests drive it through Step; nothing here is part of Unity's own API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static bool creatingAssets;
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Component> tickers = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		class InvokeEntry { public MonoBehaviour owner; public string method; public float time; }

		/// <summary>Set by Application.Quit; the player stops running frames.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Runs one frame of dt seconds (unscaled).</summary>
		public static void Step(float dt)
		{
			Time.Advance(dt);
			StartPending();
			ForEachActive("Update");
			foreach (Component c in tickers.ToArray())
				if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled)) ((ITicker)c).Tick(Time.deltaTime);
			RunInvokes();
			RunCoroutines(false);
			ForEachActive("LateUpdate");
			ForEachActive("OnGUI");
			RunCoroutines(true);
			RunDestroyQueue();
			Input.EndFrame();
		}

		/// <summary>Destroys every scene object and forgets all pending work (between tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in roots.ToArray()) DestroyNow(go);
			roots.Clear(); behaviours.Clear(); tickers.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			QuitRequested = false;
			Screen.SetResolution(1280, 720, true);
			Resources.ClearCache();
		}

		static void StartPending()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (!b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled)
				{
					b.started = true;
					Call(b, "Start", null, false);
				}
			}
		}

		static void ForEachActive(string method)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.started && !b.destroyed && b.isActiveAndEnabled)
					Call(b, method, null, false);
			}
		}

		internal static IEnumerable<GameObject> AllSceneObjects()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject r in roots.ToArray()) Gather(r, all);
			return all;
		}
		static void Gather(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform c in go.transform.children) Gather(c.gameObject, into);
		}

		internal static GameObject Find(string name)
		{
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in AllSceneObjects()) if (go.name == name && go.activeInHierarchy) return go;
				return null;
			}
			bool absolute = name.StartsWith("/");
			string[] parts = name.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return null;
			IEnumerable<GameObject> starts = absolute ? (IEnumerable<GameObject>)roots.ToArray() : AllSceneObjects();
			foreach (GameObject start in starts)
			{
				if (start.name != parts[0]) continue;
				Transform t = start.transform;
				for (int i = 1; i < parts.Length && t != null; i++) t = t.Find(parts[i]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		internal static Type FindType(string name)
		{
			Type found;
			if (typeCache.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.IsDynamic) continue;
				found = a.GetType(name, false);
				if (found == null && (a.GetName().Name == "Assembly-CSharp" || a.GetName().Name == "UnityEngine"))
				{
					foreach (Type t in a.GetTypes()) if (t.Name == name && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
				}
				if (found != null) break;
			}
			typeCache[name] = found;
			return found;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo m;
			if (methodCache.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) { m = mi; break; }
				}
			}
			methodCache[key] = m;
			return m;
		}

		/// <summary>Calls a message method by name (private too); false when the target has none.</summary>
		internal static bool Call(Component target, string methodName, object value, bool withValue)
		{
			MethodInfo m = FindMethod(target.GetType(), methodName);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new object[] { withValue || value != null ? value : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try
			{
				object result = m.Invoke(target, args);
				IEnumerator routine = result as IEnumerator;
				// Any message method that returns an IEnumerator is started as a coroutine here,
				// Awake and Update included, while Unity refuses a coroutine form of Awake or
				// Update.
				if (routine != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine, methodName);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform)) return go.transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && go.GetComponent(t) == null) AddComponent(go, t);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			go.components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !go.isAsset) behaviours.Add(mb);
			if (c is ITicker && !go.isAsset) tickers.Add(c);
			Behaviour b = c as Behaviour;
			if (b != null && !go.isAsset && go.activeInHierarchy)
			{
				b.awoken = true;
				Call(b, "Awake", null, false);
				if (b.enabled && !b.destroyed) Call(b, "OnEnable", null, false);
			}
			return c;
		}

		/// <summary>Runs change, then Awake/OnEnable or OnDisable for each object whose activeInHierarchy changed.</summary>
		internal static void ChangeActivation(GameObject go, Action change)
		{
			List<GameObject> tree = new List<GameObject>();
			Gather(go, tree);
			bool[] before = new bool[tree.Count];
			for (int i = 0; i < tree.Count; i++) before[i] = tree[i].activeInHierarchy;
			change();
			for (int i = 0; i < tree.Count; i++)
			{
				GameObject g = tree[i];
				bool now = g.activeInHierarchy;
				if (now == before[i]) continue;
				foreach (Component c in g.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null || b.destroyed) continue;
					if (now)
					{
						if (!b.awoken) { b.awoken = true; Call(b, "Awake", null, false); }
						if (b.enabled && !b.destroyed) Call(b, "OnEnable", null, false);
					}
					else
					{
						if (b.enabled && b.awoken) Call(b, "OnDisable", null, false);
						if (b is MonoBehaviour) StopCoroutines((MonoBehaviour)b, null, null);
					}
				}
			}
		}

		internal static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null)) return;
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		static void RunDestroyQueue()
		{
			foreach (KeyValuePair<Object, float> kv in destroyQueue.ToArray())
			{
				if (kv.Value > Time.time) continue;
				destroyQueue.Remove(kv);
				DestroyNow(kv.Key);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				Gather(go, tree);
				if (go.activeInHierarchy)
					foreach (GameObject g in tree)
						foreach (Component c in g.components.ToArray())
							if (c is Behaviour && ((Behaviour)c).enabled && ((Behaviour)c).awoken) Call(c, "OnDisable", null, false);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						if (c is Behaviour && ((Behaviour)c).awoken) Call(c, "OnDestroy", null, false);
				Transform p = go.transform.parent;
				if (p != null) p.children.Remove(go.transform); else roots.Remove(go);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components) Forget(c);
					g.destroyed = true;
				}
			}
			else if (comp != null)
			{
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				Behaviour b = comp as Behaviour;
				if (b != null && b.awoken)
				{
					if (b.enabled && comp.gameObject.activeInHierarchy) Call(b, "OnDisable", null, false);
					Call(b, "OnDestroy", null, false);
				}
				comp.gameObject.components.Remove(comp);
				Forget(comp);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			tickers.Remove(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			behaviours.Remove(mb);
			StopCoroutines(mb, null, null);
			CancelInvoke(mb, null);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || co.stopped) { co.finished = true; coroutines.Remove(co); return; }
			object cur = co.routine.Current;
			co.waitFor = null;
			co.atEndOfFrame = cur is WaitForEndOfFrame;
			co.resumeTime = -1f;
			co.lastFrame = Time.frameCount;
			WaitForSeconds w = cur as WaitForSeconds;
			if (w != null) co.resumeTime = Time.time + w.seconds;
			else if (cur is Coroutine || cur is AsyncOperation || cur is WWW) co.waitFor = cur;
			else if (cur is IEnumerator) co.waitFor = StartCoroutine(co.owner, (IEnumerator)cur, null);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.stopped || co.owner.destroyed) { coroutines.Remove(co); continue; }
				if (co.atEndOfFrame != endOfFrame) continue;
				if (!endOfFrame && co.lastFrame == Time.frameCount) continue;
				if (co.resumeTime >= 0f && Time.time < co.resumeTime) continue;
				if (!co.ReadyToResume()) continue;
				Advance(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.owner != owner) continue;
				if (methodName != null && co.methodName != methodName) continue;
				if (routine != null && co.routine != routine) continue;
				co.stopped = true;
				coroutines.Remove(co);
			}
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			invokes.RemoveAll(e => e.owner == owner && (method == null || e.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Exists(e => e.owner == owner && (method == null || e.method == method));
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (e.owner.destroyed) { invokes.Remove(e); continue; }
				if (e.time > Time.time) continue;
				invokes.Remove(e);
				Call(e.owner, e.method, null, false);
			}
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original)
		{
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null) return original.ShallowCopy();
			GameObject src = go ?? comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasCreating = creatingAssets;
			creatingAssets = true;
			GameObject copy;
			try { copy = CopyTree(src, map); }
			finally { creatingAssets = wasCreating; }
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields((Component)kv.Key, (Component)kv.Value, map);
			copy.name = src.name + "(Clone)";
			copy.transform.localPosition = src.transform.position;
			copy.transform.localRotation = src.transform.rotation;
			ChangeActivation(copy, () =>
			{
				MarkScene(copy);
				roots.Add(copy);
			});
			return go != null ? (Object)copy : map[comp];
		}

		static void MarkScene(GameObject g)
		{
			g.isAsset = false;
			foreach (Component c in g.components)
			{
				if (c is MonoBehaviour) behaviours.Add((MonoBehaviour)c);
				if (c is ITicker) tickers.Add(c);
			}
			foreach (Transform t in g.transform.children) MarkScene(t.gameObject);
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name, true);
			dst.layer = src.layer; dst.tag = src.tag;
			dst.SetActiveFlag(src.activeSelf);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = dst;
				dst.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.parent_Set(dst.transform);
			}
			return dst;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral || f.IsInitOnly && !engine) continue;
					if (t == typeof(Behaviour) && f.Name != "enabledFlag") continue;
					if (!engine && !IsSerialized(f)) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
			Type ft = f.FieldType;
			if (ft.IsArray) ft = ft.GetElementType();
			else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) ft = ft.GetGenericArguments()[0];
			if (typeof(Delegate).IsAssignableFrom(ft) || ft.IsInterface || ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft)) return false;
			// Any value type passes this check in this stub, while Unity serializes a custom
			// struct only when it is marked Serializable, so Instantiate here copies struct fields
			// that Unity would leave at their defaults.
			return ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft.IsValueType || typeof(Object).IsAssignableFrom(ft) || ft.IsSerializable;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			AnimationState state = value as AnimationState;
			if (state != null) return state.Copy();
			Array arr = value as Array;
			if (arr != null)
			{
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			// A serializable class instance, or any other plain object, comes back as the same
			// reference here, so a clone and its original share it; Unity's Instantiate serializes
			// and deserializes such values, giving the clone its own copy. Array elements of this
			// kind stay shared too.
			return value;
		}
	}
}
