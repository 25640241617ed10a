// Stand-in written for this project: the engine's UI (Graphic, Image, Selectable, Button, ScrollRect, CanvasGroup, LayoutRebuilder). Nothing is drawn; state is stored.
using UnityEngine.Events;

namespace UnityEngine
{
	public class Sprite : Object
	{
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool ignoreParentGroups;
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		[SerializeField]
		Color m_Color = Color.white;

		public Material material;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite;
		public float pixelsPerUnitMultiplier = 1f;
	}

	public class Selectable : MonoBehaviour
	{
		[SerializeField]
		bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public void Select()
		{
			EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject);
		}

		public bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled)
				{
					if (!group.interactable) return false;
					if (group.ignoreParentGroups) break;
				}
			}
			return true;
		}
	}

	public class Button : Selectable
	{
		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class ScrollRect : MonoBehaviour
	{
		public Vector2 normalizedPosition;
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which rebuilds the layout under the root at
		/// once.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}
	}
}
