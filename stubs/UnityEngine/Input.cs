// Stand-in written for this project: the engine's Input, reading the mouse and keys that the host sets between frames; the mouse axes follow the mouse. A press is down during the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Space = 32,
		S = 115,
		W = 119,
		UpArrow = 273,
		DownArrow = 274
	}

	public static class Input
	{
		static readonly Dictionary<int, int> mousePresses = new Dictionary<int, int>();
		static readonly Dictionary<KeyCode, int> keyPresses = new Dictionary<KeyCode, int>();
		static Vector3 mouseDelta;
		static int movedAt = -1;

		public static Vector3 mousePosition { get; private set; } = new Vector3(960f, 540f, 0f);
		/// <summary>
		/// Fixed to false in this stub, whereas Unity reports whether the running device supports
		/// touch, so any touch-only branch that reads this never runs here.
		/// </summary>
		public static bool touchSupported => false;

		public static bool GetMouseButtonDown(int button)
		{
			return mousePresses.TryGetValue(button, out var at) && Time.frameCount == at + 1;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keyPresses.TryGetValue(key, out var at) && Time.frameCount == at + 1;
		}

		public static float GetAxis(string axisName)
		{
			if (Time.frameCount == movedAt + 1)
			{
				if (axisName == "Mouse X") return mouseDelta.x;
				if (axisName == "Mouse Y") return mouseDelta.y;
			}
			return 0f;
		}

		public static void SetMousePosition(Vector3 position)
		{
			mouseDelta = position - mousePosition;
			movedAt = Time.frameCount;
			mousePosition = position;
			Rewired.ReInput.Use(Rewired.ControllerType.Mouse);
		}

		public static void PressMouse(int button)
		{
			mousePresses[button] = Time.frameCount;
			Rewired.ReInput.Use(Rewired.ControllerType.Mouse);
		}

		public static void PressKey(KeyCode key)
		{
			keyPresses[key] = Time.frameCount;
			Rewired.ReInput.Use(Rewired.ControllerType.Keyboard);
		}

		public static void Reset()
		{
			mousePresses.Clear();
			keyPresses.Clear();
			mousePosition = new Vector3(960f, 540f, 0f);
			movedAt = -1;
		}
	}
}
