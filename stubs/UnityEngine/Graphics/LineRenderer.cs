// Stand-in for the Unity engine: draws a line through points; keeps its points, colours and width.
namespace UnityEngine
{
	public sealed class LineRenderer : Renderer
	{
		[SerializeField]
		Vector3[] m_Positions = new Vector3[0];
		[SerializeField]
		Color m_StartColor = Color.white;
		[SerializeField]
		Color m_EndColor = Color.white;
		[SerializeField]
		float m_WidthMultiplier = 1f;

		// Growing keeps the points there are and adds points at the origin, as in Unity.
		public int positionCount
		{
			get { return m_Positions.Length; }
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				System.Array.Resize(ref m_Positions, value);
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Length)
			{
				Debug.LogError("Index out of bounds: " + index);
				return;
			}
			m_Positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return index >= 0 && index < m_Positions.Length ? m_Positions[index] : Vector3.zero;
		}

		public Color startColor
		{
			get { return m_StartColor; }
			set { m_StartColor = value; }
		}

		public Color endColor
		{
			get { return m_EndColor; }
			set { m_EndColor = value; }
		}

		public float widthMultiplier
		{
			get { return m_WidthMultiplier; }
			set { m_WidthMultiplier = value; }
		}
	}
}
