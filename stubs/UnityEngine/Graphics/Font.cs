// Stand-in for the Unity engine: a font asset (a name only).
namespace UnityEngine
{
	public sealed class Font : Object
	{
		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}
	}
}
