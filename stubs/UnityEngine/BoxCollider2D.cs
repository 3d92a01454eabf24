// Stand-in for the Unity engine: a box-shaped 2D collider (axis-aligned here).
namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1f, 1f);

		/// <summary>
		/// Only position, offset and lossy scale shape the box, so a rotated transform still tests
		/// an unrotated box here, where Unity turns it.
		/// </summary>
		internal override float Intersect(Vector2 start, Vector2 end)
		{
			Vector3 scale = transform.lossyScale;
			Vector2 c = Center;
			float hx = System.Math.Abs(size.x * scale.x) * 0.5f;
			float hy = System.Math.Abs(size.y * scale.y) * 0.5f;
			float tMin = 0f;
			float tMax = 1f;
			float[] s = { start.x, start.y };
			float[] d = { end.x - start.x, end.y - start.y };
			float[] lo = { c.x - hx, c.y - hy };
			float[] hi = { c.x + hx, c.y + hy };
			for (int i = 0; i < 2; i++)
			{
				if (d[i] == 0f)
				{
					if (s[i] < lo[i] || s[i] > hi[i])
					{
						return -1f;
					}
					continue;
				}
				float t1 = (lo[i] - s[i]) / d[i];
				float t2 = (hi[i] - s[i]) / d[i];
				tMin = System.Math.Max(tMin, System.Math.Min(t1, t2));
				tMax = System.Math.Min(tMax, System.Math.Max(t1, t2));
				if (tMin > tMax)
				{
					return -1f;
				}
			}
			return tMin;
		}
	}
}
