/*
 * Holds the terrain's atlas texture and tile size, the prefabs used to build blocks, and the
 * ordered tile list that TerrainBlock.TileIndex indexes into. Lookups return null for unknown
 * indices or types.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Serialization;

public class TerrainConfig : MonoBehaviour {
    public Texture2D SourceTexture;
	/// <summary>
	/// These two sizes are the units that TileWidth is measured in. ApplyTileUVs scales by the real
	/// SourceTexture size over them.
	/// </summary>
	public int TextureSourceWidth;
	public int TextureSourceHeight;
    public int TileWidth = 64;

	public MeshFilter ShadowMeshPrefab;
	public MeshFilter CornerShadowMeshPrefab;

	public TerrainBlock TerrainBlockCombinedPrefab;
	public TerrainBlock TerrainHitsCombinedPrefab;
	public TerrainBlock TerrainWallsCombinedPrefab;
	
	public TerrainBlock TerrainBlockPrefab;

	public GameObject TerrainShadowMenuReplacement;

    public List<TerrainTile> TerrainTiles = new List<TerrainTile>();
    public List<TerrainProp> TerrainTrees = new List<TerrainProp>();


	public SurfaceData GetSurfaceDataFromIndex(int index) {
		if (index >= 0 && index < TerrainTiles.Count)
		{
			TerrainTile tile = TerrainTiles[index];
			return tile != null ? tile.SurfaceData : null;
		}
		return null;
	}

	/// <summary>
	/// Returns the first tile of the given type, so a later tile with the same type is never found.
	/// </summary>
	public SurfaceData GetSurfaceDataFromSurfaceType(TerrainTile.ETileType SurfaceType) {
		for (int tileIter = 0; tileIter < TerrainTiles.Count; tileIter++)
		{
			if (TerrainTiles[tileIter].TileType == SurfaceType)
			{
				return TerrainTiles[tileIter].SurfaceData;
			}
		}
		return null;
	}

    public bool TileIsOutOfBounds(int index)
    {
        // An invalid index counts as out of bounds, as does a tile of that type.
        return (index < 0 || index >= TerrainTiles.Count || TerrainTiles[index].TileType == TerrainTile.ETileType.OutOfBounds);
    }
}
