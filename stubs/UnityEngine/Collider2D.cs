// Stand-in for the Unity engine: a 2D collider; Physics2D tests its shape, nothing is simulated.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset;

		// Where a segment first meets the shape, as a fraction of it (0..1), or -1.
		internal virtual float Intersect(Vector2 start, Vector2 end)
		{
			return -1f;
		}

		internal Vector2 Center
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				Vector3 p = transform.position;
				return new Vector2(p.x + offset.x * scale.x, p.y + offset.y * scale.y);
			}
		}
	}
}
