// Stand-in written for this project: the engine's player loop. One Frame() call runs one frame: Start, Update, coroutines, LateUpdate, then destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the scene's shared state in static lists (root objects, running coroutines, the timed
	/// destroy queue, registered systems) that Frame, activation, destruction and Instantiate all
	/// read and change. Every lifecycle call goes through Message, which finds a method by name
	/// through reflection and caches the lookup per type and name.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static string pendingScene;
		internal static readonly List<Action> systems = new List<Action>();

		public static IEnumerable<GameObject> SceneObjects(bool includeInactive)
		{
			return roots.ToList().SelectMany(root => Hierarchy(root, includeInactive));
		}

		public static IEnumerable<GameObject> Hierarchy(GameObject go, bool includeInactive)
		{
			if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) yield break;
			yield return go;
			foreach (var child in go.transform.children.ToList())
			{
				foreach (var found in Hierarchy(child.gameObject, includeInactive))
				{
					yield return found;
				}
			}
		}

		public static void Frame()
		{
			Time.frameCount++;
			Time.time += Time.deltaTime;
			Time.unscaledTime += Time.unscaledDeltaTime;
			var behaviours = LiveBehaviours();
			foreach (var b in behaviours.Where(b => !b.started))
			{
				if (!b.live || b.started) continue;
				b.started = true;
				Message(b, "Start");
			}
			foreach (var b in behaviours.Where(b => b.started))
			{
				if (b.live) Message(b, "Update");
			}
			foreach (var system in systems.ToList())
			{
				system();
			}
			foreach (var c in coroutines.ToList())
			{
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (var b in LiveBehaviours().Where(b => b.started))
			{
				if (b.live) Message(b, "LateUpdate");
			}
			foreach (var entry in destroyQueue.Where(e => e.at <= Time.time).ToList())
			{
				destroyQueue.Remove(entry);
				DestroyNow(entry.obj);
			}
			if (pendingScene != null)
			{
				var scene = pendingScene;
				pendingScene = null;
				foreach (var root in roots.Where(r => !r.keepOnLoad).ToList())
				{
					DestroyNow(root);
				}
				SceneManager.Build(scene);
			}
		}

		public static bool busy => coroutines.Any(c => !c.done) || destroyQueue.Count > 0 || pendingScene != null;

		static List<MonoBehaviour> LiveBehaviours()
		{
			return SceneObjects(false).SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(b => b.live).ToList();
		}

		internal static void Activate(GameObject go)
		{
			foreach (var component in go.components.ToList())
			{
				if (!go.activeInHierarchy) return;
				Wake(component);
			}
			foreach (var child in go.transform.children.ToList())
			{
				if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
			}
		}

		internal static void Wake(Component component)
		{
			if (component.destroyed) return;
			if (!component.awoken)
			{
				component.awoken = true;
				Message(component, "Awake");
			}
			if (component is Behaviour b && b.enabled && !b.live && b.gameObject.activeInHierarchy)
			{
				b.live = true;
				Message(b, "OnEnable");
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (var component in go.components.ToList())
			{
				Disable(component);
				if (component is MonoBehaviour m) StopCoroutines(m);
			}
			foreach (var child in go.transform.children.ToList())
			{
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
			}
		}

		internal static void Disable(Component component)
		{
			if (!component.live) return;
			component.live = false;
			Message(component, "OnDisable");
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (var c in coroutines.Where(c => c.owner == owner))
			{
				c.done = true;
			}
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (obj != null) destroyQueue.Add((obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				foreach (var child in go.transform.children.ToList())
				{
					DestroyNow(child.gameObject);
				}
				foreach (var component in go.components.ToList())
				{
					DestroyComponent(component);
				}
				go.transform.SetParent(null);
				roots.Remove(go);
				go.destroyed = true;
			}
			else if (obj is Transform t)
			{
				// Destroying a Transform here destroys its whole GameObject, while Unity refuses
				// to destroy a Transform component and logs an error instead.
				DestroyNow(t.gameObject);
			}
			else if (obj is Component component)
			{
				Disable(component);
				DestroyComponent(component);
				component.gameObject.components.Remove(component);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void DestroyComponent(Component component)
		{
			if (component is MonoBehaviour m) StopCoroutines(m);
			if (component.awoken) Message(component, "OnDestroy");
			component.destroyed = true;
		}

		public static bool Message(object target, string name, object value = null)
		{
			var type = target.GetType();
			if (!methods.TryGetValue((type, name), out var method))
			{
				for (var t = type; t != null && method == null; t = t.BaseType)
				{
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				}
				methods[(type, name)] = method;
			}
			if (method == null) return false;
			try
			{
				var result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
				if (result is IEnumerator routine && target is MonoBehaviour owner) owner.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, steppedFrame = Time.frameCount };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (c.done || c.steppedFrame == Time.frameCount) return;
			// No case handles WaitForFixedUpdate, so a coroutine yielding it resumes on the next
			// frame's coroutine pass. Unity resumes it after the next physics step, and this loop
			// never sends FixedUpdate at all.
			switch (c.waitingOn)
			{
				case CustomYieldInstruction custom when custom.keepWaiting:
					return;
				case Coroutine inner when !inner.done:
					return;
				case WaitForSeconds _ when Time.time < c.resumeAt:
					return;
			}
			c.steppedFrame = Time.frameCount;
			Advance(c);
		}

		static void Advance(Coroutine c)
		{
			c.waitingOn = null;
			while (!c.done)
			{
				bool moved;
				try
				{
					moved = c.stack.Peek().MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.done = true;
					return;
				}
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				var current = c.stack.Peek().Current;
				if (current is WaitForSeconds wait)
				{
					c.resumeAt = Time.time + wait.seconds;
				}
				if (current is IEnumerator nested && !(current is CustomYieldInstruction))
				{
					c.stack.Push(nested);
					continue;
				}
				c.waitingOn = current;
				return;
			}
		}

		internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
		{
			if (original is ScriptableObject asset)
			{
				var copy = (ScriptableObject)Activator.CreateInstance(asset.GetType(), true);
				CopyFields(asset, copy, new Dictionary<Object, Object>(), 0);
				copy.name = asset.name + "(Clone)";
				return (T)(Object)copy;
			}
			var source = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			var clone = CreateCopies(source, map);
			foreach (var pair in map)
			{
				(pair.Key as ISerializationCallbackReceiver)?.OnBeforeSerialize();
				CopyFields(pair.Key, pair.Value, map, 0);
				(pair.Value as ISerializationCallbackReceiver)?.OnAfterDeserialize();
			}
			clone.name = source.name + "(Clone)";
			if (position.HasValue || parent != null)
			{
				clone.transform.SetParent(parent, false);
			}
			if (position.HasValue)
			{
				clone.transform.position = position.Value;
				clone.transform.rotation = rotation.Value;
			}
			if (clone.activeInHierarchy) Activate(clone);
			return (T)map[original];
		}

		static GameObject CreateCopies(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, source.transform.GetType());
			copy.activeSelf = source.activeSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (var component in source.components.Skip(1))
			{
				var c = (Component)Activator.CreateInstance(component.GetType(), true);
				c.gameObject = copy;
				copy.components.Add(c);
				map[component] = c;
			}
			foreach (var child in source.transform.children)
			{
				CreateCopies(child.gameObject, map).transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
		{
			if (from is Transform) return;
			for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(field) && IsSerializable(field.FieldType))
					{
						field.SetValue(to, CopyValue(field.GetValue(from), map, depth));
					}
				}
			}
		}

		internal static void InitSerialized(object obj, int depth = 0)
		{
			for (var t = obj.GetType(); t != null && t != typeof(Object) && depth < 10; t = t.BaseType)
			{
				foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var type = field.FieldType;
					if (!IsSerialized(field) || field.GetValue(obj) != null || !IsSerializable(type) || typeof(Object).IsAssignableFrom(type) || type == typeof(string) || type.IsValueType) continue;
					var value = type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : New(type);
					if (!type.IsArray && !(value is IList)) InitSerialized(value, depth + 1);
					field.SetValue(obj, value);
				}
			}
		}

		static object New(Type type)
		{
			return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
		}

		static bool IsSerialized(FieldInfo field)
		{
			return !field.IsInitOnly && !field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField)));
		}

		static bool IsSerializable(Type type)
		{
			if (type.IsArray) return IsSerializable(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| (type.IsSerializable && !type.IsGenericType && !typeof(Delegate).IsAssignableFrom(type)) || (type.IsValueType && type.Namespace == "UnityEngine");
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			switch (value)
			{
				case null:
					return null;
				case Object obj:
					return map.TryGetValue(obj, out var mapped) ? mapped : obj;
				case string _:
					return value;
				case Array array:
				{
					var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
					for (var i = 0; i < array.Length; i++)
					{
						copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
					}
					return copy;
				}
				case IList list:
				{
					var copy = (IList)Activator.CreateInstance(list.GetType());
					foreach (var item in list)
					{
						copy.Add(CopyValue(item, map, depth));
					}
					return copy;
				}
			}
			var type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || depth > 10) return value;
			var instance = type.IsValueType ? value : New(type);
			CopyFields(value, instance, map, depth + 1);
			return instance;
		}

		public static void Reset()
		{
			foreach (var root in roots.ToList())
			{
				DestroyNow(root);
			}
			roots.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			pendingScene = null;
			Time.time = Time.unscaledTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Resources.assets.Clear();
			Input.Reset();
			TMPro.TMP_TextUtilities.hoveredLink = null;
			Vo.VoInput.Reset();
			Rewired.ReInput.Reset();
		}
	}
}
