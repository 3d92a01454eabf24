// Stand-in for the Unity engine: a UI label; keeps its text and font.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField]
		string m_Text = "";
		[SerializeField]
		Font m_Font;
		[SerializeField]
		int m_FontSize = 14;

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}
	}
}
