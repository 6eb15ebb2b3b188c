using UnityEngine;

// A single block of terrain (tile that has been placed down)
[System.Serializable]
public class TerrainTile 
{
	/// <summary>
	/// Counts every enum name, None included, so it is one more than the placeable tile types.
	/// </summary>
	public static int MaxTiles = System.Enum.GetNames(typeof(ETileType)).Length;

	public enum ETileType
	{
		None = 0,
		Edge = 1,
		Water = 2,
		Grass = 3,
		CutGrass = 4,
		LongGrass = 5,
		Rock = 6,
		Dirt = 7,
		Sand = 8,
		OutOfBounds = 9,
	}

	public ETileType TileType;
	public int Index;
	public Material Material;
	public SurfaceData SurfaceData;
	/// <summary>
	/// An empty array means no fringe is drawn against any neighbour.
	/// </summary>
	public ETileType[] FringeAgainst = new ETileType[0];
	public WaterBlock Block;
	public MeshFilter FringeMesh;
}
