// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform — hierarchy, sibling order, TRS composition, anchors and sizes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		internal virtual void CopyLocalFrom(Transform other)
		{
			m_LocalPosition = other.m_LocalPosition;
			m_LocalRotation = other.m_LocalRotation;
			m_LocalScale = other.m_LocalScale;
		}

		// ---- local / world TRS ----

		/// <summary>Position relative to the parent (RectTransform derives it from its anchors).</summary>
		internal virtual Vector3 LocalPositionRaw
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Vector3 localPosition
		{
			get { return LocalPositionRaw; }
			set { LocalPositionRaw = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = Quaternion.Normalize(value); }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? LocalPositionRaw : m_Parent.TransformPoint(LocalPositionRaw); }
			set { LocalPositionRaw = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = Quaternion.Normalize(m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }

		/// <summary>
		/// Built from the world rotation and the per-axis lossyScale rather than a full matrix, so
		/// under a rotated parent with non-uniform scale the result lacks the skew that Unity's
		/// localToWorldMatrix gives; InverseTransformPoint and the vector methods work the same
		/// way.
		/// </summary>
		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return rotation * Vector3.Scale(lossyScale, v); }
		public Vector3 InverseTransformVector(Vector3 v)
		{
			Vector3 local = Quaternion.Inverse(rotation) * v;
			Vector3 s = lossyScale;
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			if (relativeTo == Space.World) position += translation;
			else position += TransformDirection(translation);
		}
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }

		// ---- hierarchy ----

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; }
		}

		public int childCount { get { return m_Children.Count; } }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, null) == false && p.m_Destroyed) p = null;
			if (p == m_Parent) return;
			for (Transform t = p; t != null; t = t.m_Parent)
				if (t == this) { Debug.LogError("SetParent: cannot make '" + name + "' a child of itself"); return; }

			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			bool wasActive = m_GameObject.activeInHierarchy;

			if (m_Parent != null) Engine.RemoveRef(m_Parent.m_Children, this);
			else Engine.RemoveRoot(this);
			m_Parent = p;
			if (p != null) p.m_Children.Add(this);
			else Engine.AddRoot(this);

			if (worldPositionStays)
			{
				rotation = wr;
				if (p != null)
				{
					// a zero parent scale leaves that axis of the local scale as it was
					Vector3 ps = p.lossyScale, ls = m_LocalScale;
					m_LocalScale = new Vector3(ps.x == 0f ? ls.x : ws.x / ps.x, ps.y == 0f ? ls.y : ws.y / ps.y, ps.z == 0f ? ls.z : ws.z / ps.z);
				}
				else m_LocalScale = ws;
				position = wp;
			}

			bool nowActive = m_GameObject.activeInHierarchy;
			if (wasActive != nowActive)
				Engine.HierarchyActiveChanged(m_GameObject, nowActive);
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
			return m_Children[index];
		}

		public int GetSiblingIndex()
		{
			if (m_Parent == null) return Engine.RootIndex(this);
			return Engine.IndexOfRef(m_Parent.m_Children, this);
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> list = m_Parent == null ? Engine.RootList : m_Parent.m_Children;
			Engine.RemoveRef(list, this);
			if (index < 0) index = 0;
			if (index > list.Count) index = list.Count;
			list.Insert(index, this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		/// <summary>Child by name; "a/b" walks down; ".." goes up.</summary>
		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				if (part == "..") { t = t.m_Parent; if (t == null) return null; continue; }
				Transform next = null;
				foreach (Transform ch in t.m_Children)
					if (ch.m_GameObject.name == part) { next = ch; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		[Obsolete("FindChild has been deprecated. Use Find instead")]
		public Transform FindChild(string n) { return Find(n); }

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				if (t == p) return true;
			return false;
		}

		public void DetachChildren()
		{
			foreach (Transform ch in m_Children.ToArray())
				ch.SetParent(null, true);
		}

		public int hierarchyCount
		{
			get { int n = 1; foreach (Transform ch in m_Children) n += ch.hierarchyCount; return n; }
		}

		/// <summary>Enumerates a snapshot of the children (safe to reparent or destroy while iterating).</summary>
		public IEnumerator GetEnumerator()
		{
			return m_Children.ToArray().GetEnumerator();
		}

		/// <summary>
		/// A plain flag that no move, rotation or reparenting sets, unlike Unity, which sets it to
		/// true whenever the transform changes.
		/// </summary>
		public bool hasChanged { get; set; }
	}

	public sealed class RectTransform : Transform
	{
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchoredPosition = Vector2.zero;
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }

		internal RectTransform() { }

		internal override void CopyLocalFrom(Transform other)
		{
			base.CopyLocalFrom(other);
			RectTransform r = other as RectTransform;
			if (r != null)
			{
				m_AnchorMin = r.m_AnchorMin;
				m_AnchorMax = r.m_AnchorMax;
				m_AnchoredPosition = r.m_AnchoredPosition;
				m_SizeDelta = r.m_SizeDelta;
				m_Pivot = r.m_Pivot;
			}
			else
			{
				m_AnchoredPosition = new Vector2(other.m_LocalPosition.x, other.m_LocalPosition.y);
			}
		}

		/// <summary>Rect of the parent (a RectTransform parent's rect; a root is sized by the screen).</summary>
		Rect ParentRect
		{
			get
			{
				RectTransform p = m_Parent as RectTransform;
				if (p != null) return p.rect;
				return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
			}
		}

		/// <summary>A Canvas outside any other RectTransform covers the screen: world units are screen pixels.</summary>
		bool IsRootCanvas
		{
			get { return !(m_Parent is RectTransform) && m_GameObject != null && m_GameObject.GetComponent("Canvas") != null; }
		}

		Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
				float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
				return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
			}
		}

		internal override Vector3 LocalPositionRaw
		{
			get
			{
				if (IsRootCanvas) return new Vector3(Screen.width / 2f, Screen.height / 2f, m_LocalPosition.z);
				Vector2 r = AnchorReference;
				return new Vector3(r.x + m_AnchoredPosition.x, r.y + m_AnchoredPosition.y, m_LocalPosition.z);
			}
			set
			{
				if (IsRootCanvas) { m_LocalPosition.z = value.z; return; }
				Vector2 r = AnchorReference;
				m_AnchoredPosition = new Vector2(value.x - r.x, value.y - r.y);
				m_LocalPosition = new Vector3(value.x, value.y, value.z);
			}
		}

		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

		public Vector3 anchoredPosition3D
		{
			get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
			set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; }
		}

		public Vector2 offsetMin
		{
			get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 d = value - offsetMin;
				m_SizeDelta -= d;
				m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 d = value - offsetMax;
				m_SizeDelta += d;
				m_AnchoredPosition += Vector2.Scale(d, m_Pivot);
			}
		}

		/// <summary>Size from the parent's rect, the anchors and sizeDelta; origin at the pivot.</summary>
		public Rect rect
		{
			get
			{
				if (IsRootCanvas) return new Rect(-m_Pivot.x * Screen.width, -m_Pivot.y * Screen.height, Screen.width, Screen.height);
				Rect pr = ParentRect;
				float w = pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
				float h = pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Rect pr = ParentRect;
			int i = (int)axis;
			Vector2 sd = m_SizeDelta;
			float parentSize = i == 0 ? pr.width : pr.height;
			sd[i] = size - parentSize * (m_AnchorMax[i] - m_AnchorMin[i]);
			m_SizeDelta = sd;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1f : 0f;
			Vector2 v = m_AnchorMin; v[axis] = anchor; m_AnchorMin = v;
			v = m_AnchorMax; v[axis] = anchor; m_AnchorMax = v;
			Vector2 sd = m_SizeDelta; sd[axis] = size; m_SizeDelta = sd;
			Vector2 ap = m_AnchoredPosition;
			ap[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
			m_AnchoredPosition = ap;
		}

		/// <summary>World-space corners: bottom-left, top-left, top-right, bottom-right.</summary>
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}
	}

	public static class RectTransformUtility
	{
		/// <summary>Screen point to a point in the rectangle's local space (overlay canvas: screen pixels are world units).</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world))
			{
				localPoint = Vector2.zero;
				return false;
			}
			Vector3 local = rect.InverseTransformPoint(world);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			if (cam == null)
			{
				worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
				return true;
			}
			// Always reports a hit and places the point with ScreenToWorldPoint at the rect's
			// depth along world z, unlike Unity, which intersects the camera ray with the
			// rectangle's plane and returns false when they miss.
			worldPoint = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - cam.transform.position.z));
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) { return RectangleContainsScreenPoint(rect, screenPoint, null); }

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local)) return false;
			return rect.rect.Contains(local);
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
			return cam.WorldToScreenPoint(worldPoint);
		}
	}
}
