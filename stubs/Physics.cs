// Stand-in for the Unity engine: colliders, physics queries, a plain top-down camera, and the
// components that only keep what they are given (LineRenderer, Animation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { value = mask }; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public Vector3 center;
		/// Distance along the ray where it enters this shape grown by radius, or null.
		internal abstract float? Enter(Ray ray, float radius);
		internal abstract bool Overlaps(Vector3 point, float radius);
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		/// <summary>
		/// Uses the transform's position only, so the sphere ignores the object's scale, which
		/// Unity applies to a sphere collider's radius.
		/// </summary>
		internal override float? Enter(Ray ray, float extra)
		{
			Vector3 oc = ray.origin - (transform.position + center);
			float r = radius + extra;
			float b = Vector3.Dot(oc, ray.direction), c = Vector3.SqrMagnitude(oc) - r * r;
			float disc = b * b - c;
			if (disc < 0) return null;
			float t = -b - (float)Math.Sqrt(disc);
			return t >= 0 ? t : null;
		}

		internal override bool Overlaps(Vector3 point, float r)
		{
			return Vector3.SqrMagnitude(point - (transform.position + center)) <= (radius + r) * (radius + r);
		}
	}

	/// <summary>
	/// Always axis-aligned at the transform's position and sized by size alone: unlike Unity,
	/// neither the object's rotation nor its scale turns or stretches the box.
	/// </summary>
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override float? Enter(Ray ray, float extra)
		{
			Vector3 c = transform.position + center;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			// For a sphere cast the box is grown by the radius on every axis, so near its corners
			// it reports hits that Unity's swept sphere, with its rounded corners, would miss.
			float[] lo = { c.x - size.x / 2 - extra, c.y - size.y / 2 - extra, c.z - size.z / 2 - extra };
			float[] hi = { c.x + size.x / 2 + extra, c.y + size.y / 2 + extra, c.z + size.z / 2 + extra };
			float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) return null; continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
			}
			return tMax >= tMin && tMin >= 0 ? tMin : null;
		}

		internal override bool Overlaps(Vector3 point, float r)
		{
			Vector3 c = transform.position + center;
			float dx = Math.Max(Math.Abs(point.x - c.x) - size.x / 2, 0), dy = Math.Max(Math.Abs(point.y - c.y) - size.y / 2, 0), dz = Math.Max(Math.Abs(point.z - c.z) - size.z / 2, 0);
			return dx * dx + dy * dy + dz * dz <= r * r;
		}
	}

	public static class Physics
	{
		static IEnumerable<Collider> Colliders(int layerMask)
		{
			return Engine.objects.Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0)
				.SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();
		}

		static List<RaycastHit> Hits(Ray ray, float radius, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				float? t = c.Enter(ray, radius);
				if (t.HasValue && t.Value <= maxDistance) hits.Add(new RaycastHit { collider = c, distance = t.Value, point = ray.GetPoint(t.Value) });
			}
			return hits.OrderBy(h => h.distance).ToList();
		}

		public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return Hits(ray, 0, maxDistance, layerMask).Count > 0; }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			var hits = Hits(ray, 0, maxDistance, layerMask);
			hitInfo = hits.FirstOrDefault();
			return hits.Count > 0;
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
		{
			return Hits(ray, radius, maxDistance, layerMask).ToArray();
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders(layerMask).Where(c => c.Overlaps(position, radius)).ToArray();
		}
	}

	/// A plain top-down orthographic camera: it looks straight down, turned by its yaw
	/// (transform.eulerAngles.y); orthographicSize is half the world height the screen shows.
	public class Camera : Behaviour
	{
		public float orthographicSize = 20f;

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault();
				return go == null ? null : go.GetComponent<Camera>();
			}
		}

		public static Camera mainCamera { get { return main; } }

		float Scale { get { return orthographicSize / (Screen.height / 2f); } }

		void Axes(out Vector3 right, out Vector3 forward)
		{
			float yaw = transform.eulerAngles.y * Mathf.Deg2Rad;
			right = new Vector3(Mathf.Cos(yaw), 0, -Mathf.Sin(yaw));
			forward = new Vector3(Mathf.Sin(yaw), 0, Mathf.Cos(yaw));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Axes(out Vector3 right, out Vector3 forward);
			Vector3 origin = transform.position + right * ((position.x - Screen.width / 2f) * Scale) + forward * ((position.y - Screen.height / 2f) * Scale);
			return new Ray(origin, new Vector3(0, -1, 0));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Axes(out Vector3 right, out Vector3 forward);
			Vector3 d = position - transform.position;
			return new Vector3(Vector3.Dot(d, right) / Scale + Screen.width / 2f, Vector3.Dot(d, forward) / Scale + Screen.height / 2f, -d.y);
		}
	}

	public class LineRenderer : Behaviour
	{
		public Vector3[] positions = new Vector3[2];
		public Color startColor, endColor;

		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public class AnimationState
	{
		public float speed = 1f;
		public float time;
		/// <summary>
		/// Every clip reports 0.5 seconds here, where Unity gives the real length of the clip.
		/// </summary>
		public float length = 0.5f;
	}

	/// Keeps each clip's state and the clip last played; nothing is animated.
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string lastPlayed;

		public AnimationState this[string name]
		{
			get
			{
				if (!states.ContainsKey(name)) states[name] = new AnimationState();
				return states[name];
			}
		}

		public void Rewind(string name) { this[name].time = 0; }

		public bool Play(string name)
		{
			lastPlayed = name + (this[name].speed < 0 ? " (reverse)" : "");
			return true;
		}
	}
}
