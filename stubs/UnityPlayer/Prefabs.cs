// The start: the prefabs the game instantiates or loads with Resources.LoadAll, with plain values (no art).
using UnityEngine;

namespace UnityPlayer
{
	public static class Prefabs
	{
		public static GameObject s_tooltip;
		public static GameObject s_radialMenu;

		public static void Register()
		{
			s_tooltip = PlayerLoop.BuildAsset(() => Wiring.Fill(Wiring.Create<UITooltip>("Tooltip", null)).gameObject);
			s_tooltip.SetActive(false); // shown by a control the pointer enters
			s_radialMenu = PlayerLoop.BuildAsset(() => Wiring.Fill(Wiring.Create<RadialMenu>("RadialMenu", null)).gameObject);
			Units.Register();
		}
	}
}
