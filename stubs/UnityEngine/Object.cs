// Stand-in written for this project: the engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject) with its null rule, life cycle and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Gives engine objects Unity's null rule, where a destroyed object compares equal to null and
	/// converts to false. Destroy, Instantiate and object lookups are forwarded to Engine, whose
	/// shared scene lists hold the real state.
	/// </summary>
	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && destroyed;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			// Uses the short type name, so a GameObject prints as "name (GameObject)", while Unity
			// prints the full type name, as in "name (UnityEngine.GameObject)".
			return name + " (" + GetType().Name + ")";
		}

		public static void Destroy(Object obj, float delay = 0f)
		{
			Engine.Destroy(obj, delay);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			var go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return Engine.Instantiate(original, null, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return Engine.Instantiate(original, parent, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return Engine.Instantiate(original, null, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return Engine.Instantiate(original, parent, position, rotation);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.SceneObjects(false).SelectMany(go => go.components).OfType<T>().ToArray();
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			var asset = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.InitSerialized(asset);
			asset.name = type.Name;
			Engine.Message(asset, "Awake");
			Engine.Message(asset, "OnEnable");
			return asset;
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }

		public TextAsset(string text)
		{
			this.text = text;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keepOnLoad;

		public Transform transform { get; private set; }
		public bool activeSelf { get; internal set; } = true;
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name, params Type[] components) : this(name, typeof(RectTransform).IsAssignableFrom(components.FirstOrDefault() ?? typeof(object)) ? typeof(RectTransform) : typeof(Transform))
		{
			foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
			{
				AddComponent(type);
			}
		}

		internal GameObject(string name, Type transformType)
		{
			this.name = name;
			transform = (Transform)Activator.CreateInstance(transformType, true);
			transform.gameObject = this;
			components.Add(transform);
			Engine.roots.Add(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			Engine.InitSerialized(component);
			component.gameObject = this;
			components.Add(component);
			if (activeInHierarchy) Engine.Wake(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>()
		{
			return components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Engine.Hierarchy(this, includeInactive).SelectMany(go => go.components.OfType<T>()).ToArray();
		}

		/// <summary>
		/// Checks every ancestor whether its object is active or not. Unity's parameterless
		/// GetComponentInParent only returns components on active GameObjects.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default;
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			var wasActive = activeInHierarchy;
			activeSelf = value;
			if (value && activeInHierarchy) Engine.Activate(this);
			if (!value && wasActive) Engine.Deactivate(this);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			var received = false;
			foreach (var component in components.OfType<MonoBehaviour>().ToList())
			{
				received |= Engine.Message(component, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		internal bool awoken;
		internal bool live;

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
		public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
		public bool CompareTag(string tag) => gameObject.CompareTag(tag);
	}

	public class Behaviour : Component
	{
		[SerializeField]
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (gameObject.activeInHierarchy) Engine.Wake(this);
				if (!value) Engine.Disable(this);
			}
		}

		public bool isActiveAndEnabled => enabled && gameObject != null && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float resumeAt;
		internal int steppedFrame;
		internal bool done;
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset()
		{
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;

		public WaitUntil(Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting => !predicate();
	}
}
