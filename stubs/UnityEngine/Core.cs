// Stand-in written for this project: the engine's Time, Random, Debug, Resources, Application and inspector attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime => unscaledDeltaTime * timeScale;
		/// <summary>
		/// A fixed sixtieth of a second in this stub, where Unity measures the real time of each
		/// frame; deltaTime scales it by timeScale.
		/// </summary>
		public static float unscaledDeltaTime => 1f / 60f;
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0, so runs repeat unless InitState is called, whereas Unity seeds its
		/// generator differently on each start.
		/// </summary>
		static System.Random random = new System.Random(0);

		public static void InitState(int seed)
		{
			random = new System.Random(seed);
		}

		/// <summary>
		/// NextDouble never returns 1, unlike Unity's value, whose range includes 1, so
		/// Range(float) here never reaches max.
		/// </summary>
		public static float value => (float)random.NextDouble();

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static int Range(int min, int max)
		{
			return max <= min ? min : random.Next(min, max);
		}
	}

	public static class Debug
	{
		public static void Log(object message, Object context = null)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message, Object context = null)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message, Object context = null)
		{
			Console.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception, Object context = null)
		{
			var trace = exception.StackTrace?.Split('\n')[0].Trim();
			Console.WriteLine(exception.GetType().Name + ": " + exception.Message + (trace == null ? "" : " (" + trace + ")"));
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f)
		{
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static void Register(string path, Object asset)
		{
			assets[path] = asset;
		}

		public static T Load<T>(string path) where T : Object
		{
			return assets.TryGetValue(path, out var asset) ? asset as T : null;
		}
	}

	public static class Application
	{
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : Attribute
	{
		public SpaceAttribute(float height = 8f)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class TextAreaAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type, Type type2 = null, Type type3 = null)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ContextMenu : Attribute
	{
		public string menuItem { get; }

		public ContextMenu(string itemName)
		{
			menuItem = itemName;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteAlways : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class DisallowMultipleComponent : Attribute
	{
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static Action<string> builder;
		public static string firstScene;

		public static void LoadScene(string name)
		{
			Engine.pendingScene = name;
		}

		public static void LoadScene(int index)
		{
			// Index 0 gives firstScene and any other index is passed on as its decimal text, where
			// Unity looks the index up in the build settings.
			LoadScene(index == 0 ? firstScene : index.ToString());
		}

		internal static void Build(string name)
		{
			builder(name);
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized]
		List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			listeners.Clear();
		}

		public void Invoke()
		{
			foreach (var listener in listeners.ToArray())
			{
				listener();
			}
		}
	}
}
