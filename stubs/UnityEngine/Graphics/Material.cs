// Stand-in for the Unity engine: a material; keeps the colours set on it by property name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

		public Shader shader { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public void SetColor(string name, Color value)
		{
			m_Colors[name] = value;
		}

		public Color GetColor(string name)
		{
			Color value;
			return m_Colors.TryGetValue(name, out value) ? value : Color.white;
		}
	}
}
