// Stand-in for Tiled2Unity's TiledMap component (the map imported from the Tiled editor): only its size in tiles.
using UnityEngine;

namespace Tiled2Unity
{
	public class TiledMap : MonoBehaviour
	{
		public int NumTilesWide = 0;
		public int NumTilesHigh = 0;
	}
}
