// Stand-in of the engine's player loop: the scene's objects, the messages sent to scripts by
// reflection, Invoke, coroutines, Destroy, Instantiate, Time and Debug. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// A part of the world that moves each frame (bodies, agents, animators).
	internal interface ITick { void Tick(); }

	public static class Engine
	{
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
		static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static bool live;
		internal static string pendingScene;
		public static string currentScene { get; private set; }
		public static bool quit { get; internal set; }

		class InvokeCall
		{
			public MonoBehaviour target;
			public string method;
			public float due, rate;
		}

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		// Makes a built hierarchy an asset (a prefab): no messages, not found, kept across scenes,
		// and loadable by name through Resources.Load.
		public static GameObject Prefab(GameObject root)
		{
			foreach (GameObject g in Tree(root))
			{
				g.isAsset = true;
				scene.Remove(g);
			}
			assets[root.name] = root;
			return root;
		}

		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out Action build))
				throw new ArgumentException("No scene named " + name);
			foreach (GameObject g in scene.Where(g => g.transform.parent == null).ToArray())
				DestroyNow(g);
			scene.Clear();
			destroys.Clear();
			coroutines.Clear();
			invokes.Clear();
			live = false;
			quit = false; // a load starts the loop anew, as a fresh start of the game does
			currentScene = name;
			build();
			live = true;
			foreach (GameObject g in scene.Where(g => g.transform.parent == null).ToArray())
				Activated(g);
		}

		internal static GameObject[] SceneObjects() => scene.Where(g => !g.destroyed).ToArray();

		internal static void Join(GameObject g) => scene.Add(g);

		static IEnumerable<GameObject> Tree(GameObject root) =>
			new[] { root }.Concat(root.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));

		static IEnumerable<MonoBehaviour> Behaviours(GameObject root) =>
			Tree(root).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray());

		// One frame of the player loop.
		public static void Frame()
		{
			Time.Advance();
			Input.BeginFrame();
			foreach (MonoBehaviour b in Running())
			{
				if (b.started || !b.isActiveAndEnabled)
					continue;
				b.started = true;
				if (Send(b, "Start") is IEnumerator routine)
					StartCoroutine(b, routine);
			}
			// FixedUpdate and LateUpdate are never sent, unlike Unity, which calls LateUpdate
			// after Update each frame and FixedUpdate on the fixedDeltaTime schedule.
			foreach (MonoBehaviour b in Running())
				if (b.started && b.isActiveAndEnabled)
					Send(b, "Update");
			foreach (GameObject g in SceneObjects().Where(g => g.activeInHierarchy))
				foreach (ITick t in g.components.OfType<ITick>().ToArray())
					if (t is not Behaviour bh || bh.enabled && bh)
						t.Tick();
			RunInvokes();
			RunCoroutines();
			GUI.BeginFrame();
			// OnGUI is sent once per frame, while Unity calls it once per GUI event, usually
			// several times a frame.
			foreach (MonoBehaviour b in Running())
				if (b.isActiveAndEnabled)
					Send(b, "OnGUI");
			// Sent every frame to every running script, enabled or not, while Unity calls
			// OnDrawGizmos only in the editor's scene view.
			foreach (MonoBehaviour b in Running())
				Send(b, "OnDrawGizmos");
			GUI.EndFrame();
			foreach (var d in destroys.ToArray())
				if (d.due <= Time.time)
				{
					destroys.Remove(d);
					DestroyNow(d.obj);
				}
			Input.EndFrame();
			SceneManagement.SceneManager.Advance();
			if (pendingScene != null)
			{
				string next = pendingScene;
				pendingScene = null;
				LoadScene(next);
			}
		}

		static MonoBehaviour[] Running() =>
			SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();

		// Sends a message by name to one script, private methods too; an exception is printed and
		// the loop goes on.
		public static object Send(MonoBehaviour b, string method, params object[] args)
		{
			MethodInfo m = Find(b.GetType(), method, args.Length);
			if (m == null || !b)
				return null;
			try
			{
				return m.Invoke(b, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		static MethodInfo Find(Type type, string name, int argCount)
		{
			if (methods.TryGetValue((type, name + argCount), out MethodInfo found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
				if (found != null)
					break;
			}
			return methods[(type, name + argCount)] = found;
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
			}
			if (b.enabled && b && b.gameObject.activeInHierarchy)
				Send(b, "OnEnable");
		}

		internal static void Added(Component c)
		{
			if (live && !c.gameObject.isAsset && c is MonoBehaviour b && b.gameObject.activeInHierarchy)
				Wake(b);
		}

		internal static void Activated(GameObject g)
		{
			if (live && !g.isAsset)
				foreach (MonoBehaviour b in Behaviours(g))
					Wake(b);
		}

		internal static void Deactivating(GameObject g)
		{
			if (!live || g.isAsset)
				return;
			foreach (MonoBehaviour b in Behaviours(g))
			{
				StopCoroutines(b);
				if (b.awoken && b.enabled)
					Send(b, "OnDisable");
			}
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (!live || b.gameObject.isAsset || !b.gameObject.activeInHierarchy)
				return;
			if (b.enabled)
				Wake(b);
			else if (b.awoken)
				Send(b, "OnDisable");
		}

		internal static void ScheduleDestroy(Object obj, float t) => destroys.Add((obj, Time.time + t));

		/// <summary>
		/// Scripts get OnDisable but never OnDestroy, unlike Unity, which sends OnDestroy to the
		/// scripts of a destroyed object or component.
		/// </summary>
		static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			if (obj is GameObject g)
			{
				if (g.activeInHierarchy)
					Deactivating(g);
				g.transform.parent?.children.Remove(g.transform);
				foreach (GameObject d in Tree(g).ToArray())
				{
					d.destroyed = true;
					foreach (Component c in d.components)
						c.destroyed = true;
					scene.Remove(d);
				}
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour b && b.awoken && b.isActiveAndEnabled)
				{
					StopCoroutines(b);
					Send(b, "OnDisable");
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else
				obj.destroyed = true;
		}

		// Instantiate: a deep copy of the hierarchy with every component, references into the
		// original re-pointed at the copy.
		internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			// Every non-readonly field, private ones included, is passed through Remap, while
			// Unity's Instantiate copies only serialized fields and leaves the others at their
			// initial values.
			foreach (Component c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
				for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (!f.IsInitOnly)
							f.SetValue(c, Remap(f.GetValue(c), map));
			copy.name = source.name + "(Clone)";
			copy.transform.position = position ?? source.transform.position;
			copy.transform.rotation = rotation ?? source.transform.rotation;
			copy.transform.localScale = source.transform.lossyScale;
			Activated(copy);
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			copy.active = source.activeSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			Transform t = copy.transform;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			if (parent != null)
			{
				t.parentField = parent;
				parent.children.Add(t);
			}
			foreach (Component c in source.components.Skip(1))
			{
				var cc = (Component)c.ShallowCopy();
				cc.gameObject = copy;
				cc.Copied();
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, t, map);
			return copy;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
				return map.TryGetValue(o, out Object n) ? n : o;
			if (value is Array a && !a.GetType().GetElementType().IsValueType)
			{
				var copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value != null && !(value is string) && value.GetType().IsClass && value.GetType().IsSerializable && !(value is Delegate) && !(value is IEnumerable))
			{
				// Serializable plain classes are copied by value, as the engine's serializer does.
				object copy = value.GetType().GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
				foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					f.SetValue(copy, Remap(f.GetValue(copy), map));
				return copy;
			}
			return value;
		}

		internal static void AddInvoke(MonoBehaviour b, string method, float time, float rate) =>
			invokes.Add(new InvokeCall { target = b, method = method, due = Time.time + time, rate = rate });

		internal static void CancelInvokes(MonoBehaviour b, string method) =>
			invokes.RemoveAll(i => i.target == b && (method == null || i.method == method));

		internal static bool IsInvoking(MonoBehaviour b, string method) => invokes.Any(i => i.target == b && i.method == method);

		static void RunInvokes()
		{
			invokes.RemoveAll(i => !i.target);
			foreach (InvokeCall call in invokes.ToArray())
			{
				if (call.due > Time.time || !invokes.Contains(call))
					continue;
				if (call.rate > 0)
					call.due += call.rate;
				else
					invokes.Remove(call);
				if (Find(call.target.GetType(), call.method, 0) == null)
					Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called.");
				Send(call.target, call.method);
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
		{
			if (!b.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = b };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour b)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == b))
				c.done = true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || !c.owner || !c.owner.gameObject.activeInHierarchy)
					c.done = true;
				else if (c.resumeFrame <= Time.frameCount && (c.realtime ? Time.realtimeSinceStartup : Time.time) >= c.waitUntil)
					Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		// Runs a coroutine up to its next yield and works out when it goes on.
		static void Step(Coroutine c)
		{
			while (!c.done && c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.done = true;
					return;
				}
				if (!more)
				{
					c.stack.Pop();
					continue;
				}
				c.resumeFrame = Time.frameCount + 1;
				c.waitUntil = -1;
				c.realtime = false;
				switch (top.Current)
				{
					case WaitForSeconds w:
						c.waitUntil = Time.time + w.seconds;
						return;
					case WaitForSecondsRealtime w:
						c.realtime = true;
						c.waitUntil = Time.realtimeSinceStartup + w.seconds;
						return;
					case IEnumerator nested:
						c.stack.Push(nested);
						continue;
					default:
						return;
				}
			}
			c.done = true;
		}

		// Application.Quit: OnApplicationQuit to every script, then the loop ends.
		internal static void Quit()
		{
			foreach (MonoBehaviour b in Running())
				Send(b, "OnApplicationQuit");
			quit = true;
		}
	}

	public static class Time
	{
		internal const float Step = 1f / 60f;
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		/// <summary>
		/// A fixed 1/60 s step times timeScale, while Unity's deltaTime is the measured length of
		/// the last frame.
		/// </summary>
		public static float deltaTime => Step * timeScale;
		/// <summary>
		/// Equal to deltaTime here, while Unity smooths it over recent frames.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;

		internal static void Advance()
		{
			frameCount++;
			time += deltaTime;
			// Grows by the fixed step each frame, while Unity's realtimeSinceStartup follows the
			// real clock.
			realtimeSinceStartup += Step;
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogException(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		/// <summary>
		/// Draws nothing, while Unity draws the ray in the scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
