/*
 * Keeps a popup anchored to a target transform every frame and destroys it once its summon count
 * drops to zero or below. Callers add and remove requests with Summon and Dismiss, and the pointer
 * entering and leaving the popup does the same, so hovering the popup itself keeps it alive. The
 * count starts at 0, so a popup not summoned before its first Update is destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BeastBreaker.UI
{
	public class HoverPopup : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{


		public Transform attachPoint { get; private set; }
		public AttachDirection attachDirection;

		public enum AttachDirection
		{
			Center,
			LeftSide,
			RightSide,
			TopSide,
			BottomSide,
		}

		/// <summary>
		/// Rebuilds the layout first so the rect size used for the side offset is current.
		/// </summary>
		public void AttachTo(Transform attachPoint)
		{
			this.attachPoint = attachPoint;
			LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
			UpdateAttachment();
		}



		void Update()
		{
			if (summonRequests <= 0)
			{
				Destroy(gameObject);
				return;
			}

			UpdateAttachment();
		}


		/// <summary>
		/// Shifts by half the popup's own size: LeftSide moves it right, RightSide left, TopSide
		/// down and BottomSide up, while Center adds nothing. The attach point's world position is
		/// converted into the parent's local space before being used as anchoredPosition.
		/// </summary>
		void UpdateAttachment()
		{
			var rt = GetComponent<RectTransform>();
			Vector3 offset = Vector2.zero;

			switch (attachDirection)
			{
				case AttachDirection.LeftSide:
					offset = Vector2.right * rt.rect.width * 0.5f;
					break;
				case AttachDirection.RightSide:
					offset = -Vector2.right * rt.rect.width * 0.5f;
					break;
				case AttachDirection.TopSide:
					offset = -Vector2.up * rt.rect.height * 0.5f;
					break;
				case AttachDirection.BottomSide:
					offset = Vector2.up * rt.rect.height * 0.5f;
					break;
				case AttachDirection.Center:
					break;
			}

			rt.anchoredPosition = transform.parent.InverseTransformPoint(attachPoint.position) + offset;
		}

		int summonRequests = 0;
		public void Summon()
		{
			summonRequests++;
		}

		public void Dismiss()
		{
			summonRequests--;
		}

		public void OnPointerEnter(PointerEventData pointerData)
		{
			Summon();
		}

		public void OnPointerExit(PointerEventData pointerData)
		{
			Dismiss();
		}
	}
}
