// Stand-in written for this project: the maker's framework touch input (VoInput with its taps and slides), reading what the host sets.
using UnityEngine;

namespace Vo
{
	public class Tap
	{
		public Vector2 pos;

		public Tap(Vector2 pos)
		{
			this.pos = pos;
		}
	}

	public enum SlideState
	{
		Begin,
		Move,
		End,
	}

	public class Slide
	{
		public SlideState state;
		public Vector2 startPos;
		public Vector2 curPos;
	}

	public class VoInput : MonoBehaviour
	{
		static Tap tap;
		static int tapFrame = -1;
		static Slide slide;
		static int slideFrame = -1;

		public static VoInput I => SingletonManager<VoInput>.I;

		internal static void Reset()
		{
			tapFrame = slideFrame = -1;
		}

		public static void Tap(Vector2 screenPos)
		{
			tap = new Tap(screenPos);
			tapFrame = Time.frameCount + 1;
		}

		public static void Slide(SlideState state, Vector2 screenPos)
		{
			var start = state == SlideState.Begin || slide == null ? screenPos : slide.startPos;
			slide = new Slide { state = state, startPos = start, curPos = screenPos };
			slideFrame = Time.frameCount + 1;
		}

		public Tap GetTap()
		{
			return tapFrame == Time.frameCount ? tap : null;
		}

		public Slide GetSlide()
		{
			return slideFrame == Time.frameCount ? slide : null;
		}

		public static bool IsOnScreen(Vector2 screenPos)
		{
			return screenPos.x >= 0f && screenPos.y >= 0f && screenPos.x < Screen.width && screenPos.y < Screen.height;
		}

		public static bool IsOverlappingCanvas(Vector2 screenPos)
		{
			var hovered = UnityEngine.EventSystems.EventSystem.hovered;
			return hovered != null && hovered.GetComponentInParent<Canvas>() != null;
		}

		public static Vector3 WorldPos(Vector2 screenPos, Vector3 planeNormal, Vector3 planePoint, Camera camera)
		{
			var near = camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 1f));
			var far = camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 2f));
			var dir = far - near;
			var along = Vector3.Dot(dir, planeNormal);
			if (Mathf.Abs(along) < 1e-8f) return near;
			return near + dir * (Vector3.Dot(planePoint - near, planeNormal) / along);
		}
	}
}
