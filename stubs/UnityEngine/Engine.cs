// Stands in for the Unity player loop: the host API, frame stepping, script messages, coroutines, cloning, scenes and the main-thread context.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> comps = new List<Component>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<SceneData> loaded = new List<SceneData>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<(Object o, double at)> doomed = new List<(Object, double)>();
		static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
		static readonly List<Action> sceneOps = new List<Action>();
		static readonly List<Exception> exceptions = new List<Exception>();
		static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysNow = new HashSet<KeyCode>();
		static readonly FrameContext context = new FrameContext();
		static int suspend, prefabBuild;
		static SceneData ddol, building;
		static string dataPath;
		static bool mouseWanted;
		internal static bool mouseHeld, mouseDown, mouseUp, inFrame, inFixed;
		internal static double time, unscaled, fixedTime, fixedAcc;
		internal static float dt = 0.02f;
		internal static int frame;

		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool PointerOverUI { get; set; }
		public static NetworkReachability? InternetReachability { get; set; }
		public static IReadOnlyList<Exception> Exceptions => exceptions;
		public static void ClearExceptions() => exceptions.Clear();

		public static string PersistentDataPath
		{
			get
			{
				if (string.IsNullOrEmpty(dataPath)) dataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(Path.GetTempPath(), "unity-standin");
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set { dataPath = value; PlayerPrefs.Forget(); }
		}

		public static void Reset()
		{
			var prev = Install();
			foreach (var g in objects.ToArray()) if (g.m_Transform.m_Parent is null) Kill(g);
			foreach (var c in comps) c.destroyed = true;
			foreach (var g in objects) g.destroyed = true;
			objects.Clear(); comps.Clear(); routines.Clear(); doomed.Clear(); pending.Clear(); sceneOps.Clear();
			loaded.Clear(); builders.Clear(); resources.Clear();
			suspend = prefabBuild = 0; ddol = building = null;
			time = unscaled = fixedTime = fixedAcc = 0; frame = 0; dt = 0.02f; Time.timeScale = 1f;
			mouseWanted = mouseHeld = mouseDown = mouseUp = false; keysNext.Clear(); keysNow.Clear(); PointerOverUI = false;
			while (context.queue.TryDequeue(out _)) { }
			exceptions.Clear(); PlayerPrefs.Forget(); Physics.touching.Clear(); Random.InitState(0);
			Platform = RuntimePlatform.LinuxPlayer; InternetReachability = null; Application.lastOpenedURL = null;
			SynchronizationContext.SetSynchronizationContext(prev);
		}

		public static void RegisterScene(string name, Action build) => builders[name] = build;
		public static void RegisterResource(string path, Object asset) => resources[path] = asset;

		public static GameObject CreatePrefab(string name, Action<GameObject> build)
		{
			prefabBuild++;
			try { var root = new GameObject(name); build(root); return root; }
			finally { prefabBuild--; }
		}

		public static void Step()
		{
			var prev = Install();
			inFrame = true;
			try
			{
				// Every frame advances exactly 0.02 s of unscaled time, and 0.02 s times timeScale
				// of scaled time, unlike Unity, which measures the real time between frames.
				frame++; dt = 0.02f * Time.timeScale; time += dt; unscaled += 0.02;
				mouseDown = mouseWanted && !mouseHeld; mouseUp = !mouseWanted && mouseHeld; mouseHeld = mouseWanted;
				keysNow.Clear(); keysNow.UnionWith(keysNext); keysNext.Clear();
				for (int n = context.queue.Count; n > 0 && context.queue.TryDequeue(out var w); n--) Guard(() => w.d(w.state));
				var ops = sceneOps.ToArray(); sceneOps.Clear();
				foreach (var op in ops) op();
				Pass(null);
				for (fixedAcc += dt; fixedAcc >= Time.fixedDeltaTime - 1e-6; fixedAcc -= Time.fixedDeltaTime)
				{
					fixedTime += Time.fixedDeltaTime; inFixed = true;
					try { Pass("FixedUpdate"); Physics.Simulate(); } finally { inFixed = false; }
				}
				Pass("Update");
				Routines(false);
				Pass("LateUpdate");
				Routines(true);
				var due = doomed.FindAll(d => d.at <= time + 1e-6);
				doomed.RemoveAll(d => d.at <= time + 1e-6);
				foreach (var d in due) Kill(d.o);
				objects.RemoveAll(g => g.destroyed); comps.RemoveAll(c => c.destroyed);
			}
			finally { inFrame = false; SynchronizationContext.SetSynchronizationContext(prev); }
		}

		public static void Run(float seconds) { for (int i = (int)Math.Round(seconds / 0.02f); i > 0; i--) Step(); }

		public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 30)
		{
			for (int i = (int)Math.Round(timeoutSeconds / 0.02f); i > 0; i--)
			{
				if (condition()) return true;
				Step();
				Thread.Sleep(1);
			}
			return condition();
		}

		public static void SetMouseButton(bool down) => mouseWanted = down;
		public static void PressKey(KeyCode key) => keysNext.Add(key);

		public static bool Click(string objectName)
		{
			foreach (var b in Object.FindObjectsOfType<UI.Button>())
				if (b.name == objectName && b.isActiveAndEnabled && b.interactable) { Between(b.onClick.Invoke); return true; }
			return false;
		}

		public static bool Type(string objectName, string text)
		{
			foreach (var f in Object.FindObjectsOfType<UI.InputField>())
				if (f.name == objectName && f.isActiveAndEnabled) { Between(() => f.text = text); return true; }
			return false;
		}

		public static void SendApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);
		public static void SendApplicationFocus(bool focused) => Broadcast("OnApplicationFocus", focused);

		static void Broadcast(string message, object arg) => Between(() =>
		{
			foreach (var c in comps.ToArray())
				if (c is MonoBehaviour b && !b.destroyed && b.awoken && b.gameObject.activeInHierarchy) Send(b, message, arg);
		});

		static void Between(Action a)
		{
			var prev = Install();
			bool was = inFrame;
			inFrame = true;
			try { Guard(a); } finally { inFrame = was; SynchronizationContext.SetSynchronizationContext(prev); }
		}

		static SynchronizationContext Install()
		{
			var prev = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(context);
			context.thread = Environment.CurrentManagedThreadId;
			return prev;
		}

		internal static void Fail(Exception e)
		{
			exceptions.Add(e);
			Debug.LogException(e);
		}

		internal static void Guard(Action a) { try { a(); } catch (Exception e) { Fail(e); } }

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		static MethodInfo FindMessage(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition) { m = x; break; }
			return methods[(type, name)] = m;
		}

		internal static void Send(MonoBehaviour b, string message, object arg = null)
		{
			var m = FindMessage(b.GetType(), message);
			if (m == null) return;
			object r;
			try { r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Fail(e.InnerException); return; }
			catch (Exception e) { Fail(e); return; }
			if (r is IEnumerator routine && !b.destroyed) b.StartCoroutine(routine);
		}

		static bool Live(MonoBehaviour b) => !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

		static void Pass(string message)
		{
			foreach (var c in comps.ToArray())
			{
				if (!(c is MonoBehaviour b) || !Live(b)) continue;
				if (!b.started) { b.started = true; Send(b, "Start"); if (!Live(b)) continue; }
				if (message != null) Send(b, message);
			}
		}

		internal static bool BuildingPrefab => prefabBuild > 0;

		internal static Component AddComponent(GameObject go, Type type)
		{
			var old = go.m_Transform;
			if (old is not null && typeof(Transform).IsAssignableFrom(type))
			{
				if (old.GetType() == type) return old;
				var t = (Transform)Activator.CreateInstance(type, true);
				t.m_GameObject = go;
				t.m_LocalPosition = old.m_LocalPosition; t.m_LocalRotation = old.m_LocalRotation; t.m_LocalScale = old.m_LocalScale;
				t.m_Parent = old.m_Parent; t.children = old.children;
				foreach (var ch in t.children) ch.m_Parent = t;
				if (old.m_Parent is not null) old.m_Parent.children[old.m_Parent.children.IndexOf(old)] = t;
				go.components[go.components.IndexOf(old)] = t;
				comps[comps.IndexOf(old)] = t;
				old.destroyed = true;
				return go.m_Transform = t;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.components.Add(c);
			comps.Add(c);
			if (c is Transform tr) go.m_Transform = tr;
			if (c is MonoBehaviour b) Wake(b);
			return c;
		}

		internal static void Wake(MonoBehaviour b)
		{
			if (b.destroyed || !b.gameObject.activeInHierarchy) return;
			if (suspend > 0) { if (!b.pendingWake) { b.pendingWake = true; pending.Add(b); } return; }
			if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
			if (!b.destroyed && b.enabled && !b.enabledState && b.gameObject.activeInHierarchy) { b.enabledState = true; Send(b, "OnEnable"); }
		}

		static void Flush()
		{
			while (suspend == 0 && pending.Count > 0)
			{
				var b = pending[0];
				pending.RemoveAt(0);
				b.pendingWake = false;
				Wake(b);
			}
		}

		static void Sleep(MonoBehaviour b)
		{
			StopRoutines(b);
			if (b.enabledState) { b.enabledState = false; Send(b, "OnDisable"); }
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (b.enabled) { if (b.awoken) Wake(b); }
			else if (b.enabledState) { b.enabledState = false; Send(b, "OnDisable"); }
		}

		static List<GameObject> Tree(GameObject g, List<GameObject> into)
		{
			into.Add(g);
			foreach (var t in g.m_Transform.children.ToArray()) Tree(t.gameObject, into);
			return into;
		}

		internal static void ActivationChanged(GameObject g, bool active)
		{
			foreach (var x in Tree(g, new List<GameObject>()))
				foreach (var c in x.components.ToArray())
					if (c is MonoBehaviour b) { if (active) Wake(b); else Sleep(b); }
		}

		internal static void Doom(Object o, float t)
		{
			if (o is not null && !o.destroyed && !o.dying) doomed.Add((o, time + t));
		}

		internal static void Kill(Object o)
		{
			if (o is null || o.destroyed || o.dying) return;
			o.dying = true;
			if (o is GameObject g)
			{
				var all = Tree(g, new List<GameObject>());
				foreach (var x in all) { x.dying = true; foreach (var c in x.components) c.dying = true; }
				foreach (var x in all) foreach (var c in x.components.ToArray()) if (c is MonoBehaviour b) Sleep(b);
				foreach (var x in all) foreach (var c in x.components.ToArray()) if (c is MonoBehaviour b && b.awoken) Send(b, "OnDestroy");
				g.m_Transform.m_Parent?.children.Remove(g.m_Transform);
				foreach (var x in all) { x.destroyed = true; foreach (var c in x.components) c.destroyed = true; }
			}
			else if (o is Transform)
			{
				o.dying = false;
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour b) { Sleep(b); if (b.awoken) Send(b, "OnDestroy"); }
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		internal static void Resume(Coroutine c)
		{
			while (!c.done)
			{
				var e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { Fail(x); End(c); return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) { End(c); return; }
					continue;
				}
				var y = e.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.wait = y; c.frame = frame;
				if (y is WaitForSeconds w) c.wake = time + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || c.frame >= frame) return false;
			switch (c.wait)
			{
				case Coroutine other: return other.done;
				case AsyncOperation op: return op.isDone;
				case WaitForSeconds _: return time >= c.wake - 1e-6;
				default: return true;
			}
		}

		static void Routines(bool endOfFrame)
		{
			foreach (var c in routines.ToArray())
			{
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) End(c);
				else if (!c.done && Ready(c, endOfFrame)) Resume(c);
			}
		}

		internal static void End(Coroutine c) { c.done = true; routines.Remove(c); }

		internal static void StopRoutines(MonoBehaviour b) { foreach (var c in routines.ToArray()) if (c.owner == b) End(c); }

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion rotation)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src is null) { var a = original.InstantiateAsset(); a.id = Object.NextId(); return a; }
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			suspend++;
			try
			{
				var copy = CopyTree(src, map);
				copy.name = src.name + "(Clone)";
				foreach (var kv in map) if (kv.Key is Component c) CopyFields(c, kv.Value, map);
				var t = copy.m_Transform;
				if (position.HasValue)
				{
					if (parent is not null) t.SetParent(parent, false);
					t.position = position.Value; t.rotation = rotation;
				}
				else if (parent is not null) t.SetParent(parent, worldPositionStays);
			}
			finally { suspend--; }
			Flush();
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var g = new GameObject(src.name) { m_Active = src.m_Active, tag = src.tag };
			map[src] = g;
			foreach (var c in src.components) map[c] = g.AddComponent(c.GetType());
			var t = g.m_Transform; var s = src.m_Transform;
			t.m_LocalPosition = s.m_LocalPosition; t.m_LocalRotation = s.m_LocalRotation; t.m_LocalScale = s.m_LocalScale;
			foreach (var ch in s.children)
			{
				var ct = CopyTree(ch.gameObject, map).m_Transform;
				ct.m_Parent = t; t.children.Add(ct); ct.gameObject.m_Scene = null;
			}
			return g;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var f)) return f;
			var l = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var x in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!x.IsInitOnly && (x.Attributes & FieldAttributes.NotSerialized) == 0 && (x.IsPublic || x.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(x.FieldType))
						l.Add(x);
			return fieldCache[type] = l.ToArray();
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in SerializedFields(src.GetType()))
				if (CopyValue(f.GetValue(src), map, out var v)) f.SetValue(dst, v);
		}

		internal static bool Serializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);

		static bool CopyValue(object v, Dictionary<object, object> map, out object copy)
		{
			copy = v;
			switch (v)
			{
				case null: return true;
				case Object o: copy = map.TryGetValue(o, out var m) ? m : o; return true;
				case string _: return true;
				case Array a when a.Rank == 1:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) if (CopyValue(a.GetValue(i), map, out var e)) arr.SetValue(e, i);
					copy = arr; return true;
				case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (var x in list) nl.Add(CopyValue(x, map, out var e2) ? e2 : null);
					copy = nl; return true;
			}
			var t = v.GetType();
			if (t.IsValueType) return true;
			if (Serializable(t))
			{
				copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, copy, map);
				return true;
			}
			return t.Assembly == typeof(Object).Assembly;
		}

		internal static SceneData SceneForNew() => building ?? ActiveScene();

		internal static SceneData ActiveScene()
		{
			if (loaded.Count == 0) loaded.Add(new SceneData("Untitled"));
			return loaded[0];
		}

		internal static void KeepAcrossLoads(Object target)
		{
			var g = target as GameObject ?? (target as Component)?.gameObject;
			if (g is null || g.asset) return;
			if (g.m_Transform.m_Parent is not null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			g.m_Scene = ddol ??= new SceneData("DontDestroyOnLoad");
		}

		internal static AsyncOperation LoadScene(string name, LoadSceneMode mode, bool async)
		{
			if (!builders.TryGetValue(name, out var build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var op = new AsyncOperation();
			void Load()
			{
				if (mode == LoadSceneMode.Single) foreach (var s in loaded.ToArray()) UnloadNow(s);
				var sd = new SceneData(name);
				loaded.Add(sd);
				var prev = building;
				building = sd; suspend++;
				try { build(); }
				catch (Exception e) { Fail(e); }
				finally { building = prev; suspend--; }
				Flush();
				Guard(() => SceneManager.RaiseLoaded(new Scene(sd), mode));
				op.progress = 1f; op.isDone = true;
			}
			// A load requested outside a frame, and not asynchronous, runs at once here, whereas
			// Unity's SceneManager.LoadScene always finishes on the following frame.
			if (async || inFrame) sceneOps.Add(Load); else Load();
			return op;
		}

		internal static AsyncOperation UnloadScene(SceneData s)
		{
			if (s == null || !s.loaded) return null;
			var op = new AsyncOperation();
			sceneOps.Add(() => { UnloadNow(s); op.progress = 1f; op.isDone = true; });
			return op;
		}

		static void UnloadNow(SceneData s)
		{
			if (!s.loaded) return;
			foreach (var g in objects.ToArray()) if (!g.destroyed && g.m_Transform.m_Parent is null && g.m_Scene == s) Kill(g);
			s.loaded = false;
			loaded.Remove(s);
			Guard(() => SceneManager.RaiseUnloaded(new Scene(s)));
		}

		sealed class FrameContext : SynchronizationContext
		{
			internal readonly ConcurrentQueue<(SendOrPostCallback d, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
			public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
			internal int thread;
			public override void Send(SendOrPostCallback d, object state)
			{
				if (Environment.CurrentManagedThreadId == thread) { d(state); return; }
				using var done = new ManualResetEventSlim();
				Post(s => { try { d(s); } finally { done.Set(); } }, state);
				done.Wait();
			}
			public override SynchronizationContext CreateCopy() => this;
		}
	}
}
