// Stand-in for the Unity engine: 2D queries against the enabled colliders of active objects.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			float length = (float)System.Math.Sqrt((end.x - start.x) * (end.x - start.x) + (end.y - start.y) * (end.y - start.y));
			foreach (Object o in PlayerLoop.FindObjects(typeof(Collider2D)))
			{
				Collider2D c = (Collider2D)o;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				float t = c.Intersect(start, end);
				if (t < 0f)
				{
					continue;
				}
				RaycastHit2D hit = new RaycastHit2D();
				hit.collider = c;
				hit.fraction = t;
				hit.distance = t * length;
				hit.point = new Vector2(start.x + (end.x - start.x) * t, start.y + (end.y - start.y) * t);
				hits.Add(hit);
			}
			hits.Sort((a, b) => a.fraction.CompareTo(b.fraction));
			return hits.ToArray();
		}
	}
}
