// Stand-in for UnityEngine's Input, Camera, Ray, RaycastHit, Physics, Collider and BoxCollider,
// for a 2-D game seen straight on (the engine is not here).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>The mouse, driven by Engine.Press: down for one frame, up the frame after.</summary>
	public static class Input
	{
		internal static Vector3? pressAt;
		static bool releaseNext, down, up, held;

		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }

		internal static void BeginFrame()
		{
			if (releaseNext)
			{
				releaseNext = false;
				up = true;
				held = false;
			}
			if (pressAt.HasValue)
			{
				mousePosition = pressAt.Value;
				pressAt = null;
				down = held = releaseNext = true;
			}
		}

		internal static void EndFrame() => down = up = false;

		internal static void Reset()
		{
			pressAt = null;
			releaseNext = down = up = held = false;
			mousePosition = Vector3.zero;
		}
	}

	/// <summary>
	/// One screen pixel is one world unit; the screen's centre is the camera's x, y.
	/// </summary>
	public class Camera : Behaviour
	{
		/// <summary>The first active camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera cam in allCameras)
					if (cam.tag == "MainCamera") return cam;
				return null;
			}
		}

		/// <summary>Active, enabled cameras in creation order.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> found = new List<Camera>();
				foreach (GameObject go in Engine.objects)
					foreach (Component c in go.components)
						if (c is Camera cam && cam.enabled && go.activeInHierarchy) found.Add(cam);
				return found.ToArray();
			}
		}

		public Ray ScreenPointToRay(Vector3 screen)
		{
			Vector3 world = ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
			return new Ray(world, new Vector3(0f, 0f, 1f));
		}

		/// <summary>screen.z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			Vector3 cam = transform.position;
			return new Vector3(screen.x - Screen.width / 2f + cam.x, screen.y - Screen.height / 2f + cam.y, cam.z + screen.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 cam = transform.position;
			return new Vector3(world.x - cam.x + Screen.width / 2f, world.y - cam.y + Screen.height / 2f, world.z - cam.z);
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics
	{
		/// <summary>
		/// The nearest (smallest world z) active, enabled BoxCollider whose box holds the ray's
		/// origin in x and y.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			BoxCollider best = null;
			foreach (GameObject go in Engine.objects)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					if (!(c is BoxCollider box) || !box.enabled) continue;
					Vector3 centre = go.transform.position + box.center;
					if (System.Math.Abs(ray.origin.x - centre.x) > box.size.x / 2f) continue;
					if (System.Math.Abs(ray.origin.y - centre.y) > box.size.y / 2f) continue;
					if (best == null || go.transform.position.z < best.transform.position.z) best = box;
				}
			}
			if (best == null) return false;
			hitInfo.collider = best;
			hitInfo.point = new Vector3(ray.origin.x, ray.origin.y, best.transform.position.z);
			return true;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}
}
