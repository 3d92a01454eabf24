// Stand-in for the Unity engine: an editor hint, no effect here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute
	{
		public readonly string tooltip;

		public TooltipAttribute(string tooltip)
		{
			this.tooltip = tooltip;
		}
	}
}
