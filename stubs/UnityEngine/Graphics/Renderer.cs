// Stand-in for the Unity engine: base of the renderers; keeps what is set on it and draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField]
		bool m_Enabled = true;
		[SerializeField]
		Material m_SharedMaterial;
		[SerializeField]
		string m_SortingLayerName = "Default";
		[SerializeField]
		int m_SortingOrder;
		Material m_InstancedMaterial;
		// Instance id of the renderer that made m_InstancedMaterial: a clone makes its own copy, as in Unity.
		int m_InstancedFor;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterial; }
			set
			{
				m_SharedMaterial = value;
				m_InstancedMaterial = null;
			}
		}

		// As in Unity: the renderer's own copy of its shared material, made on first use.
		public Material material
		{
			get
			{
				if (m_InstancedMaterial == null || m_InstancedFor != GetInstanceID())
				{
					m_InstancedFor = GetInstanceID();
					m_InstancedMaterial = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material((Shader)null);
					m_InstancedMaterial.name = (m_SharedMaterial != null ? m_SharedMaterial.name : "Default-Material") + " (Instance)";
					m_SharedMaterial = m_InstancedMaterial;
				}
				return m_InstancedMaterial;
			}
			set
			{
				m_SharedMaterial = value;
				m_InstancedMaterial = value;
				m_InstancedFor = GetInstanceID();
			}
		}

		public string sortingLayerName
		{
			get { return m_SortingLayerName; }
			set { m_SortingLayerName = value; }
		}

		public int sortingOrder
		{
			get { return m_SortingOrder; }
			set { m_SortingOrder = value; }
		}
	}
}
