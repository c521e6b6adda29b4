// Stand-in for the Unity engine: the scene and its frames, rays, and the editor's gizmo drawing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// What the host drives: the live scene, its frames and the editor's gizmo pass.
	public static class Engine
	{
		public static readonly List<GameObject> live = new List<GameObject>();

		static List<MonoBehaviour> Scripts() => live.SelectMany(obj => obj.components.OfType<MonoBehaviour>()).ToList();

		// Start once to each script before its first Update, then Update to each. Objects made
		// during the frame wait for the next one.
		public static void Frame()
		{
			List<MonoBehaviour> scripts = Scripts();
			foreach (MonoBehaviour script in scripts.Where(script => !script.started))
			{
				script.started = true;
				script.Send("Start");
			}
			foreach (MonoBehaviour script in scripts)
			{
				script.Send("Update");
			}
		}

		// As the editor's scene view does; what is drawn is kept in Gizmos.drawn.
		public static void DrawGizmos()
		{
			Gizmos.drawn.Clear();
			foreach (MonoBehaviour script in Scripts())
			{
				script.Send("OnDrawGizmos");
			}
		}

		public static void Clear()
		{
			live.Clear();
			Gizmos.drawn.Clear();
			Input.held.Clear();
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
	}

	public static class Physics
	{
		// The nearest hit within maxDistance on a live box collider whose layer is in layerMask.
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			float nearest = maxDistance;
			bool found = false;
			foreach (GameObject obj in Engine.live)
			{
				if (obj.collider == null || (layerMask & (1 << obj.layer)) == 0)
				{
					continue;
				}
				float? distance = Enter(ray, obj.transform.position);
				if (distance <= nearest)
				{
					nearest = distance.Value;
					found = true;
				}
			}
			if (found)
			{
				hit.point = ray.origin + ray.direction * nearest;
			}
			return found;
		}

		// How far along the ray it enters the unit box around centre, or null when it misses.
		static float? Enter(Ray ray, Vector3 centre)
		{
			float near = 0, far = float.MaxValue;
			for (int axis = 0; axis < 3; axis++)
			{
				float offset = ray.origin[axis] - centre[axis];
				float direction = ray.direction[axis];
				if (direction == 0)
				{
					if (Math.Abs(offset) > 0.5f)
					{
						return null;
					}
					continue;
				}
				float a = (-0.5f - offset) / direction, b = (0.5f - offset) / direction;
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			return near <= far ? near : null;
		}
	}

	// One shape asked of Gizmos: a cube's centre and size, or a line's two ends.
	public record Drawing(string Shape, Color Color, Vector3 A, Vector3 B);

	// Stands in for the editor's drawing: it keeps what it was asked to draw.
	public static class Gizmos
	{
		public static Color color;
		public static readonly List<Drawing> drawn = new List<Drawing>();

		public static void DrawCube(Vector3 center, Vector3 size)
		{
			drawn.Add(new Drawing("cube", color, center, size));
		}

		public static void DrawLine(Vector3 from, Vector3 to)
		{
			drawn.Add(new Drawing("line", color, from, to));
		}
	}
}
