// Stand-in for the Unity engine: the frame loop and the host's entry points (run frames, scenes, resources, input, reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public const float C_DEFAULT_DELTA_TIME = 1f / 60f;

		internal static int s_buildingAssets;
		internal static int s_deferActivation;
		static List<GameObject> s_gameObjects = new List<GameObject>();
		static List<GameObject> s_deferred = new List<GameObject>();
		static List<MonoBehaviour> s_toStart = new List<MonoBehaviour>();
		static List<Coroutine> s_coroutines = new List<Coroutine>();
		static List<Object> s_destroyQueue = new List<Object>();
		static List<KeyValuePair<Object, float>> s_delayedDestroys = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, Action> s_sceneBuilders = new Dictionary<string, Action>();
		internal static Dictionary<string, Object> s_resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static string s_pendingScene;
		static LoadSceneMode s_pendingSceneMode;
		static float s_fixedAccumulator;
		static Dictionary<Type, Dictionary<string, MethodInfo>> s_methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// True once Application.Quit was called.
		public static bool QuitRequested { get; internal set; }

		// WWW requests sent and not answered yet
		public static int RequestsInFlight { get { return WWW.s_inFlight; } }

		// The last exception a script threw (Unity logs these and goes on); null after Reset.
		public static Exception LastException { get; internal set; }

		// ---- host API ----

		public static void RunFrame()
		{
			RunFrame(C_DEFAULT_DELTA_TIME);
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				RunFrame(C_DEFAULT_DELTA_TIME);
			}
		}

		public static void RunFrame(float unscaledDeltaTime)
		{
			if (s_pendingScene != null)
			{
				DoLoadScene();
			}
			Time.Advance(unscaledDeltaTime);
			Input.BeginFrame();
			RunStarts();
			float frameDelta = Time.deltaTime;
			s_fixedAccumulator += frameDelta;
			while (s_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				s_fixedAccumulator -= Time.fixedDeltaTime;
				Time.m_fixedTime += Time.fixedDeltaTime;
				Time.m_inFixedStep = true;
				CallOnAll("FixedUpdate");
				Time.m_inFixedStep = false;
			}
			RunStarts();
			CallOnAll("Update");
			ResumeCoroutines(false);
			Animator.UpdateAll(Time.deltaTime);
			RunStarts();
			CallOnAll("LateUpdate");
			ResumeCoroutines(true);
			ProcessDestroys();
			Input.EndFrame();
			if (s_pendingScene != null)
			{
				DoLoadScene();
			}
		}

		// Registers the builder that creates the objects of a scene (scenes are not files here).
		public static void RegisterScene(string sceneName, Action build)
		{
			s_sceneBuilders[sceneName] = build;
		}

		public static bool HasScene(string sceneName)
		{
			return s_sceneBuilders.ContainsKey(sceneName);
		}

		// Registers an object that Resources.Load finds under the path (no extension).
		public static void RegisterResource(string path, Object obj)
		{
			s_resources[NormalizePath(path)] = obj;
		}

		// Builds a prefab (an asset: no callbacks run on it, it is never in a scene) and registers it.
		public static GameObject RegisterPrefab(string path, Func<GameObject> build)
		{
			GameObject go = BuildAsset(build);
			RegisterResource(path, go);
			return go;
		}

		// Runs the builder in asset mode: every GameObject it creates is an asset (a prefab), not a scene object.
		public static T BuildAsset<T>(Func<T> build)
		{
			s_buildingAssets++;
			try
			{
				return build();
			}
			finally
			{
				s_buildingAssets--;
			}
		}

		// Input for the coming frames: held state; GetKeyDown/GetButtonDown/GetMouseButtonDown are true in the first frame it is held.
		public static void SetKey(KeyCode key, bool held)
		{
			Input.Set("key:" + Input.KeyName(key), held);
		}

		// A key by Unity's name ("left ctrl", "a", ...).
		public static void SetKey(string keyName, bool held)
		{
			Input.Set("key:" + keyName, held);
		}

		// A virtual button of Unity's input manager ("Cancel", "Pause", ...).
		public static void SetButton(string buttonName, bool held)
		{
			Input.Set("button:" + buttonName, held);
		}

		public static void SetMouseButton(int button, bool held)
		{
			Input.Set("mouse:" + button, held);
		}

		public static void SetMousePosition(Vector3 screenPosition)
		{
			Input.SetMousePosition(screenPosition);
		}

		public static void SetAxis(string axisName, float value)
		{
			Input.SetAxis(axisName, value);
		}

		public static void SetTouches(params Touch[] touches)
		{
			Input.SetTouches(touches);
		}

		// Names a layer (for LayerMask.NameToLayer), as the project's tag manager does.
		public static void SetLayerName(int layer, string layerName)
		{
			LayerMask.s_names[layer] = layerName;
		}

		// Sets the size that Screen reports.
		public static void SetScreenSize(int width, int height)
		{
			Screen.SetResolution(width, height, Screen.fullScreen);
		}

		// Loads a scene now (outside the frame loop), as SceneManager.LoadScene does at the end of a frame.
		public static void LoadScene(string sceneName)
		{
			SceneManager.LoadScene(sceneName);
			DoLoadScene();
		}

		// Drops every object, coroutine, registration, time and input state.
		public static void Reset()
		{
			foreach (GameObject go in s_gameObjects.ToArray())
			{
				if (!go.m_destroyed && go.m_transform.m_parent == null)
				{
					DestroyNow(go);
				}
			}
			s_gameObjects.Clear();
			ScriptableObject.s_instances.Clear();
			s_deferred.Clear();
			s_toStart.Clear();
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			s_delayedDestroys.Clear();
			s_sceneBuilders.Clear();
			s_resources.Clear();
			s_pendingScene = null;
			s_fixedAccumulator = 0f;
			s_buildingAssets = 0;
			s_deferActivation = 0;
			QuitRequested = false;
			LastException = null;
			Screen.Reset();
			SceneManager.s_activeScene = new Scene("");
			Time.Reset();
			Input.Reset();
			LayerMask.ResetNames();
		}

		// ---- engine internals ----

		internal static string NormalizePath(string path)
		{
			return path.Replace('\\', '/').Trim('/');
		}

		internal static void Register(GameObject go)
		{
			s_gameObjects.Add(go);
			if (s_deferActivation > 0)
			{
				go.m_deferred = true;
				s_deferred.Add(go);
			}
		}

		// Runs fn with Awake/OnEnable held back; then runs them for the new objects, in creation order.
		internal static T Deferred<T>(Func<T> fn)
		{
			List<GameObject> outer = new List<GameObject>(s_deferred);
			s_deferred.Clear();
			s_deferActivation++;
			T result;
			List<GameObject> created;
			try
			{
				result = fn();
			}
			finally
			{
				s_deferActivation--;
				created = new List<GameObject>(s_deferred);
				s_deferred.Clear();
				s_deferred.AddRange(outer);
			}
			if (s_deferActivation > 0)
			{
				s_deferred.AddRange(created);
				return result;
			}
			foreach (GameObject go in created)
			{
				go.m_deferred = false;
			}
			foreach (GameObject go in created)
			{
				if (go.m_destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.m_components.ToArray())
				{
					if (!c.m_awoken && !c.m_destroyed && go.activeInHierarchy)
					{
						Activate(c);
					}
				}
			}
			return result;
		}

		// Awake (once) and OnEnable for a component of an active GameObject.
		internal static void Activate(Component c)
		{
			if (c.m_gameObject.m_isAsset || c.m_gameObject.m_deferred)
			{
				return;
			}
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				CallMagic(c, "Awake");
				if (c.m_destroyed || !c.m_gameObject.activeInHierarchy)
				{
					return;
				}
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.m_enabled)
			{
				EnableBehaviour(b);
			}
		}

		internal static void EnableBehaviour(Behaviour b)
		{
			if (!b.m_awoken)
			{
				Activate(b);
				return;
			}
			CallMagic(b, "OnEnable");
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb != null && !mb.m_started && !s_toStart.Contains(mb))
			{
				s_toStart.Add(mb);
			}
		}

		internal static void DisableBehaviour(Behaviour b)
		{
			if (b.m_awoken)
			{
				CallMagic(b, "OnDisable");
			}
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.m_isAsset || go.m_deferred)
			{
				return;
			}
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_destroyed)
				{
					continue;
				}
				if (active)
				{
					if (go.activeInHierarchy)
					{
						Activate(c);
					}
				}
				else
				{
					Behaviour b = c as Behaviour;
					if (b != null && b.m_enabled)
					{
						DisableBehaviour(b);
					}
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null)
					{
						StopCoroutines(mb);
					}
				}
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
			{
				if (child.m_gameObject.m_activeSelf && !child.m_gameObject.m_destroyed)
				{
					ActivationChanged(child.m_gameObject, active);
				}
			}
		}

		static MethodInfo FindMagic(Type type, string methodName)
		{
			Dictionary<string, MethodInfo> methods;
			if (!s_methodCache.TryGetValue(type, out methods))
			{
				methods = new Dictionary<string, MethodInfo>();
				s_methodCache[type] = methods;
			}
			MethodInfo found;
			if (methods.TryGetValue(methodName, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				found = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (found != null)
				{
					break;
				}
			}
			methods[methodName] = found;
			return found;
		}

		// Calls a magic method (Awake, Start, Update...) found by name, private or inherited; logs what it throws.
		internal static object CallMagic(Object target, string methodName)
		{
			MethodInfo method = FindMagic(target.GetType(), methodName);
			if (method == null)
			{
				return null;
			}
			try
			{
				return method.Invoke(target, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		static void RunStarts()
		{
			bool any = true;
			while (any && s_toStart.Count > 0)
			{
				List<MonoBehaviour> batch = s_toStart;
				s_toStart = new List<MonoBehaviour>();
				any = false;
				foreach (MonoBehaviour mb in batch)
				{
					if (mb.m_destroyed || mb.m_started)
					{
						continue;
					}
					if (!mb.isActiveAndEnabled)
					{
						s_toStart.Add(mb);
						continue;
					}
					mb.m_started = true;
					any = true;
					IEnumerator routine = CallMagic(mb, "Start") as IEnumerator;
					if (routine != null && !mb.m_destroyed)
					{
						mb.StartCoroutine(routine);
					}
				}
				if (!any)
				{
					break;
				}
			}
		}

		static void CallOnAll(string methodName)
		{
			foreach (GameObject go in s_gameObjects.ToArray())
			{
				if (go.m_destroyed || go.m_isAsset || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_started && mb.m_enabled && !mb.m_destroyed && go.activeInHierarchy)
					{
						CallMagic(mb, methodName);
					}
				}
			}
		}

		// ---- coroutines ----

		internal static void StartCoroutine(Coroutine co)
		{
			s_coroutines.Add(co);
			Step(co);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_coroutines)
			{
				if (co.m_owner == owner)
				{
					co.m_stopped = true;
				}
			}
		}

		static void Step(Coroutine co)
		{
			co.m_lastStepFrame = Time.frameCount;
			co.m_waitingOn = null;
			while (true)
			{
				if (co.m_stopped || co.m_owner.m_destroyed)
				{
					Finish(co);
					return;
				}
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (!moved)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0)
					{
						Finish(co);
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					co.m_stack.Push((IEnumerator)current);
					continue;
				}
				WaitForSeconds wait = current as WaitForSeconds;
				if (wait != null)
				{
					co.m_resumeTime = Time.time + wait.m_seconds;
				}
				co.m_waitingOn = current;
				return;
			}
		}

		// Ends a coroutine; one that waits on it goes on at once, as in Unity.
		static void Finish(Coroutine co)
		{
			co.m_done = true;
			co.m_stack.Clear();
			s_coroutines.Remove(co);
			foreach (Coroutine waiting in s_coroutines.ToArray())
			{
				if (waiting.m_waitingOn == co && !waiting.m_done)
				{
					Step(waiting);
				}
			}
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done)
				{
					continue;
				}
				if (co.m_stopped || co.m_owner.m_destroyed)
				{
					Finish(co);
					continue;
				}
				object w = co.m_waitingOn;
				if (endOfFrame)
				{
					if (w is WaitForEndOfFrame)
					{
						Step(co);
					}
					continue;
				}
				if (w is WaitForEndOfFrame || co.m_lastStepFrame == Time.frameCount)
				{
					continue;
				}
				if (w is WaitForSeconds && Time.time < co.m_resumeTime)
				{
					continue;
				}
				if (w is Coroutine && !((Coroutine)w).m_done)
				{
					continue;
				}
				// Any other yielded value, such as null, goes on after Update in the next frame.
				// Unity instead holds a WaitForFixedUpdate until after the next FixedUpdate, and
				// an AsyncOperation until it is done.
				Step(co);
			}
		}

		// ---- destruction ----

		// Destroyed at the end of the frame, or at the end of the first frame t seconds (scaled) later.
		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t > 0f)
			{
				s_delayedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
				return;
			}
			if (!s_destroyQueue.Contains(obj))
			{
				s_destroyQueue.Add(obj);
			}
		}

		static void ProcessDestroys()
		{
			for (int i = 0; i < s_delayedDestroys.Count; i++)
			{
				if (s_delayedDestroys[i].Value <= Time.time)
				{
					Object obj = s_delayedDestroys[i].Key;
					s_delayedDestroys.RemoveAt(i--);
					if (!s_destroyQueue.Contains(obj))
					{
						s_destroyQueue.Add(obj);
					}
				}
			}
			while (s_destroyQueue.Count > 0)
			{
				Object obj = s_destroyQueue[0];
				s_destroyQueue.RemoveAt(0);
				if (obj)
				{
					DestroyNow(obj);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy)
				{
					ActivationChanged(go, false);
				}
				CallOnDestroy(go);
				if (go.m_transform.m_parent != null)
				{
					go.m_transform.m_parent.m_children.Remove(go.m_transform);
				}
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
					return;
				}
				Behaviour b = c as Behaviour;
				if (b != null && b.m_enabled && b.m_awoken && c.m_gameObject.activeInHierarchy)
				{
					DisableBehaviour(b);
				}
				if (c is MonoBehaviour)
				{
					StopCoroutines((MonoBehaviour)c);
				}
				if (c.m_awoken)
				{
					CallMagic(c, "OnDestroy");
				}
				c.m_destroyed = true;
				c.m_gameObject.m_components.Remove(c);
				return;
			}
			CallMagic(obj, "OnDisable");
			CallMagic(obj, "OnDestroy");
			obj.m_destroyed = true;
		}

		static void CallOnDestroy(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_awoken && !c.m_destroyed)
				{
					CallMagic(c, "OnDestroy");
				}
				if (c is MonoBehaviour)
				{
					StopCoroutines((MonoBehaviour)c);
				}
				c.m_destroyed = true;
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
			{
				CallOnDestroy(child.m_gameObject);
			}
			go.m_destroyed = true;
			s_gameObjects.Remove(go);
		}

		// ---- scenes ----

		internal static void RequestScene(string sceneName, LoadSceneMode mode)
		{
			s_pendingScene = sceneName;
			s_pendingSceneMode = mode;
		}

		static void DoLoadScene()
		{
			string sceneName = s_pendingScene;
			LoadSceneMode mode = s_pendingSceneMode;
			s_pendingScene = null;
			Action build;
			if (!s_sceneBuilders.TryGetValue(sceneName, out build))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in s_gameObjects.ToArray())
				{
					if (!go.m_destroyed && !go.m_isAsset && !go.m_dontDestroyOnLoad && go.m_transform.m_parent == null)
					{
						DestroyNow(go);
					}
				}
				SceneManager.s_activeScene = new Scene(sceneName);
			}
			Deferred<object>(() =>
			{
				build();
				return null;
			});
		}

		// ---- finding ----

		internal static List<Object> FindObjects(Type type)
		{
			List<Object> found = new List<Object>();
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsInterface)
			{
				foreach (GameObject go in s_gameObjects)
				{
					if (go.m_destroyed || go.m_isAsset || !go.activeInHierarchy)
					{
						continue;
					}
					if (type.IsInstanceOfType(go))
					{
						found.Add(go);
					}
					foreach (Component c in go.m_components)
					{
						if (!c.m_destroyed && type.IsInstanceOfType(c))
						{
							found.Add(c);
						}
					}
				}
				return found;
			}
			foreach (Object o in ScriptableObject.s_instances)
			{
				if (o && type.IsInstanceOfType(o))
				{
					found.Add(o);
				}
			}
			foreach (Object o in s_resources.Values)
			{
				if (o && type.IsInstanceOfType(o) && !found.Contains(o))
				{
					found.Add(o);
				}
			}
			return found;
		}
	}
}
