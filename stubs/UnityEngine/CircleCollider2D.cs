// Stand-in for the Unity engine: a circle-shaped 2D collider.
namespace UnityEngine
{
	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override float Intersect(Vector2 start, Vector2 end)
		{
			Vector3 scale = transform.lossyScale;
			float r = radius * System.Math.Max(System.Math.Abs(scale.x), System.Math.Abs(scale.y));
			Vector2 c = Center;
			float dx = end.x - start.x;
			float dy = end.y - start.y;
			float fx = start.x - c.x;
			float fy = start.y - c.y;
			if (fx * fx + fy * fy <= r * r)
			{
				return 0f;
			}
			float a = dx * dx + dy * dy;
			if (a == 0f)
			{
				return -1f;
			}
			float b = 2f * (fx * dx + fy * dy);
			float disc = b * b - 4f * a * (fx * fx + fy * fy - r * r);
			if (disc < 0f)
			{
				return -1f;
			}
			float t = (-b - (float)System.Math.Sqrt(disc)) / (2f * a);
			return t >= 0f && t <= 1f ? t : -1f;
		}
	}
}
