// Stand-in written for this project: the Rewired input library (players, action buttons, controllers), reading presses and connections that the host sets between frames. A press is down during the next frame only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType
	{
		Keyboard,
		Mouse,
		Joystick,
		Custom
	}

	public class Controller
	{
		public string name { get; }
		public string hardwareName => name;
		public Guid hardwareTypeGuid { get; }
		public ControllerType type { get; }
		public bool isConnected { get; internal set; } = true;

		internal Controller(string name, ControllerType type)
		{
			this.name = name;
			this.type = type;
			hardwareTypeGuid = type == ControllerType.Joystick ? new Guid(MD5.HashData(Encoding.UTF8.GetBytes(name))) : Guid.Empty;
		}

		public override string ToString() => name;
	}

	public sealed class Mouse : Controller
	{
		internal Mouse() : base("Mouse", ControllerType.Mouse)
		{
		}
	}

	public sealed class Keyboard : Controller
	{
		internal Keyboard() : base("Keyboard", ControllerType.Keyboard)
		{
		}
	}

	public sealed class Joystick : Controller
	{
		internal Joystick(string name) : base(name, ControllerType.Joystick)
		{
		}
	}

	public class Player
	{
		internal readonly Dictionary<int, int> presses = new Dictionary<int, int>();

		public int id { get; }
		public ControllerHelper controllers { get; } = new ControllerHelper();

		internal Player(int id)
		{
			this.id = id;
		}

		public bool GetButtonDown(int actionId)
		{
			return presses.TryGetValue(actionId, out var at) && Time.frameCount == at + 1;
		}

		public bool GetButtonRepeating(int actionId)
		{
			return GetButtonDown(actionId);
		}

		public bool GetAnyButtonDown()
		{
			return presses.Values.Any(at => Time.frameCount == at + 1);
		}

		public class ControllerHelper
		{
			public IEnumerable<Controller> Controllers => ReInput.all.Where(c => c.isConnected).ToList();

			public Controller GetLastActiveController()
			{
				return ReInput.lastActive;
			}
		}
	}

	public static class ReInput
	{
		internal static readonly List<Controller> all = new List<Controller>();
		static readonly Dictionary<int, Player> playerList = new Dictionary<int, Player>();
		internal static Controller lastActive;

		static ReInput()
		{
			Reset();
		}

		public static bool isReady => true;
		public static PlayerHelper players { get; } = new PlayerHelper();
		public static ControllerHelper controllers { get; } = new ControllerHelper();

		public class PlayerHelper
		{
			public Player GetPlayer(int playerId)
			{
				if (!playerList.TryGetValue(playerId, out var player)) playerList[playerId] = player = new Player(playerId);
				return player;
			}
		}

		public class ControllerHelper
		{
			public Mouse Mouse => all.OfType<Mouse>().FirstOrDefault(c => c.isConnected);
			public Keyboard Keyboard => all.OfType<Keyboard>().FirstOrDefault(c => c.isConnected);
		}

		public static void Press(int actionId, string controllerName = null)
		{
			players.GetPlayer(0).presses[actionId] = Time.frameCount;
			if (controllerName != null) lastActive = all.First(c => c.name == controllerName && c.isConnected);
		}

		public static Controller Connect(string name)
		{
			var controller = all.FirstOrDefault(c => c.name == name);
			if (controller == null) all.Add(controller = new Joystick(name));
			controller.isConnected = true;
			return controller;
		}

		public static void Disconnect(string name)
		{
			foreach (var controller in all.Where(c => c.name == name))
			{
				controller.isConnected = false;
			}
		}

		internal static void Use(ControllerType type)
		{
			var controller = all.FirstOrDefault(c => c.type == type && c.isConnected);
			if (controller != null) lastActive = controller;
		}

		public static void Reset()
		{
			all.Clear();
			all.Add(new Keyboard());
			all.Add(new Mouse());
			playerList.Clear();
			lastActive = null;
		}
	}
}
