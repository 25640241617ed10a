// Stand-in written for this project: the engine's event system (current selection, pointer data, pointer enter and exit handlers), reached by the host's hover command.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public GameObject pointerEnter { get; set; }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public class EventSystem : MonoBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();
		internal static GameObject hovered;

		public static EventSystem current => systems.LastOrDefault(s => s);

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected)
		{
			currentSelectedGameObject = selected;
		}

		void OnEnable()
		{
			systems.Add(this);
		}

		void OnDisable()
		{
			systems.Remove(this);
		}

		public static void Hover(GameObject target)
		{
			var from = Chain(hovered);
			var to = Chain(target);
			var data = new PointerEventData(current) { position = Input.mousePosition, pointerEnter = target };
			hovered = target;
			foreach (var go in from.Where(go => !to.Contains(go)))
			{
				foreach (var handler in go.GetComponents<IPointerExitHandler>().Where(Live))
				{
					handler.OnPointerExit(data);
				}
			}
			foreach (var go in to.Where(go => !from.Contains(go)))
			{
				foreach (var handler in go.GetComponents<IPointerEnterHandler>().Where(Live))
				{
					handler.OnPointerEnter(data);
				}
			}
		}

		static List<GameObject> Chain(GameObject go)
		{
			var chain = new List<GameObject>();
			for (var t = go != null ? go.transform : null; t != null; t = t.parent)
			{
				if (t.gameObject.activeInHierarchy) chain.Add(t.gameObject);
			}
			return chain;
		}

		static bool Live(object handler)
		{
			return !(handler is Behaviour b) || b.isActiveAndEnabled;
		}
	}
}
