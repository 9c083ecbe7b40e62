// Stand-in for the Unity engine (UnityEngine): Camera — screen/world mapping computed from transform, orthographicSize (or fieldOfView), rect and Screen size.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public struct Ray
	{
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }

		/// <summary>Viewport rect (0..1 of the screen).</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public Rect pixelRect
		{
			// Always scaled by the Screen size, even with a targetTexture; Unity measures against
			// the target texture in that case.
			get { Rect r = rect; return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		/// <summary>
		/// Read-only and derived from pixelRect here; Unity's aspect can also be set.
		/// </summary>
		public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

		/// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.s_Cameras)
					if (c.IsObjectAlive && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}

		/// <summary>
		/// Same as main here; Unity gives the camera that is rendering at that moment, meant for
		/// render callbacks.
		/// </summary>
		public static Camera current { get { return main; } }

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera c in Engine.s_Cameras)
					if (c.IsObjectAlive && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
				return list.ToArray();
			}
		}

		public static int allCamerasCount { get { return allCameras.Length; } }

		/// <summary>Half extents of the view at distance z in front of the camera.</summary>
		Vector2 HalfExtents(float z)
		{
			float halfH = orthographic ? orthographicSize : Math.Abs(z) * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
			return new Vector2(halfH * aspect, halfH);
		}

		/// <summary>Screen pixels (z = distance in front of the camera) to world.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect p = pixelRect;
			float vx = p.width > 0f ? (position.x - p.x) / p.width : 0f;
			float vy = p.height > 0f ? (position.y - p.y) / p.height : 0f;
			return ViewportToWorldPoint(new Vector3(vx, vy, position.z));
		}

		/// <summary>World to screen pixels; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtents(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtents(local.z);
			float vx = half.x != 0f ? local.x / (2f * half.x) + 0.5f : 0.5f;
			float vy = half.y != 0f ? local.y / (2f * half.y) + 0.5f : 0.5f;
			return new Vector3(vx, vy, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic) return new Ray(near, transform.forward);
			return new Ray(transform.position, near - transform.position);
		}
	}
}
