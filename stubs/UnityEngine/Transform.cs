// Stand-in written for this project: the engine's Transform (parent chain, local and world position, rotation and scale) and RectTransform.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform root => parent == null ? this : parent.root;
		public int childCount => children.Count;

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
			set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}

		public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 point)
		{
			var local = localRotation * Vector3.Scale(localScale, point) + localPosition;
			return parent == null ? local : parent.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			var inParent = parent == null ? point : parent.InverseTransformPoint(point);
			var unrotated = Quaternion.Inverse(localRotation) * (inParent - localPosition);
			return new Vector3(Divide(unrotated.x, localScale.x), Divide(unrotated.y, localScale.y), Divide(unrotated.z, localScale.z));
		}

		static float Divide(float value, float scale)
		{
			return scale == 0f ? 0f : value / scale;
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parent) return;
			var wasActive = gameObject.activeInHierarchy;
			var worldPosition = position;
			var worldRotation = rotation;
			var worldScale = lossyScale;
			if (parent != null) parent.children.Remove(this);
			else Engine.roots.Remove(gameObject);
			parent = newParent;
			if (parent != null) parent.children.Add(this);
			else Engine.roots.Add(gameObject);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				var parentScale = parent == null ? Vector3.one : parent.lossyScale;
				localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}
			if (!wasActive && gameObject.activeInHierarchy) Engine.Activate(gameObject);
			if (wasActive && !gameObject.activeInHierarchy) Engine.Deactivate(gameObject);
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				t = t?.children.FirstOrDefault(c => c.name == part);
			}
			return t;
		}

		public void SetSiblingIndex(int index)
		{
			// A root transform keeps its place in this stub and the call does nothing, unlike
			// Unity, where it reorders the object among the scene's root objects.
			if (parent == null) return;
			parent.children.Remove(this);
			parent.children.Insert(Mathf.Clamp(index, 0, parent.children.Count), this);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public bool IsChildOf(Transform other)
		{
			return this == other || (parent != null && parent.IsChildOf(other));
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToList().GetEnumerator();
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			// This stub always reads localPosition's x and y. In Unity, anchoredPosition is
			// measured from the anchor reference point, so the two differ whenever the anchors do
			// not sit at the parent's pivot.
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// The size here comes from sizeDelta alone. In Unity, anchors that are set apart also add
		/// their span across the parent rect.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
	}
}
