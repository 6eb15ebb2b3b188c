/*
 * Manages one tile of a grid terrain: a mesh whose first 16 vertices form a 4x4 height grid and
 * whose later vertices form edge strips, along with its collider, an optional water child, a split
 * partner, trees and grass. RaiseTerrain and SetHeight reshape the grid in place. UpdateSurface
 * and ApplyTileUVs map the block's tile from the TerrainConfig atlas onto the mesh. PatchBlock
 * repairs links among water children, split partners and the hit mesh, and UpdateSplitCorner
 * derives the split orientation from corner positions. AddGrassParticles records which particles
 * belong to this block, so that a colliding GolfBall can shrink them each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System;
using ExtensionMethods;

public class TerrainBlock : MonoBehaviour {
	//stuff that goes in the TerrainConfig
	public TerrainConfig Config;
	/// <summary>
	/// Holds the shared mesh that every height and UV method reads and writes in place. PatchBlock
	/// keeps MeshHits.sharedMesh pointing at this same mesh.
	/// </summary>
	public MeshFilter Filter;
	/// <summary>
	/// Collider that UpdateTrees raycasts against. It is disabled while a water child stands in for
	/// this tile.
	/// </summary>
	public MeshCollider MeshHits;
	public Renderer Renderer;
	public TerrainTile.ETileType SurfaceType;
	/// <summary>
	/// Index into Config.TerrainTiles. UpdateSurface resets an index past the end to 1, while Start
	/// skips an out-of-range index and ApplyTileUVs falls back to atlas cell 0 for one.
	/// </summary>
	public int TileIndex;

    public int BlockX;
    public int BlockZ;

    public float[] CachedHeights;
    [NonSerialized]
    public Vector3[] CachedVerts;
    [NonSerialized]
    public int[] CachedTris;
    [NonSerialized]
    public Vector2[] CachedUVs;
    /// <summary>
    /// Lets IsWater report true even when no WaterBlock child is attached.
    /// </summary>
    public bool CachedWater;

    public int HeightLayer;
    public List<TerrainProp> Trees = new List<TerrainProp>();

    //split tiles
    public int SplitUpperCorner = 0;
    /// <summary>
    /// Partner half of a split tile. The two blocks are parent and child in the transform
    /// hierarchy, and PatchBlock makes each point at the other.
    /// </summary>
    public TerrainBlock OtherSplitBlock;
    public bool IsWater { get { return (CachedWater || Water != null); } }
    public bool IsSplit { get { return OtherSplitBlock != null; } }
    /// <summary>
    /// True when the partner is this block's transform child; IsSplitChild is the reverse test.
    /// </summary>
    public bool IsSplitParent()
    {
        return OtherSplitBlock != null ? OtherSplitBlock.transform.parent == transform : false;
    }
    public bool IsSplitChild()
    {
        return OtherSplitBlock != null ? OtherSplitBlock.transform == transform.parent : false;
    }

    //uvs
    public static Vector2[] baseUVs;

	//stuff that lives on the instantiated prefab
    [NonSerialized]
    public float[] VertDistToBoundary;
    /// <summary>
    /// WaterBlock child that UpdateSurface creates or destroys as the tile type changes.
    /// </summary>
    public WaterBlock Water;
    //grass
    [NonSerialized]
    ParticleSystem.Particle[] _grassParticles;
    /// <summary>
    /// Half-open range [start, end) of particle indices emitted by this block; UpdateBallCollision
    /// only touches particles inside it.
    /// </summary>
    [NonSerialized]
    int _grassPartStartIdx;
    [NonSerialized]
    int _grassPartEndIdx;
    [NonSerialized]
    ParticleSystem _grassParticleSystem;
    /// <summary>
    /// The one ball currently in contact. While it is non-null the UpdateBallCollision coroutine
    /// keeps running, and any other ball is ignored until this one leaves.
    /// </summary>
    [NonSerialized]
    Transform _collidingBall;

    //editor
    public bool IsLocked;

	/// <summary>
	/// Falls back to this object's own Renderer only when none was assigned.
	/// </summary>
	private void Awake() {
		if (Renderer == null) {
			Renderer = GetComponent<Renderer>();
		}
	}

	// Use this for initialization
	void Start () {
		// Gives the collider the tile's physics material, skipping out-of-range indices; a tile
		// without SurfaceData clears the material.
		if (TileIndex >= 0 && TileIndex < Config.TerrainTiles.Count)
		{
			SurfaceData surfaceData = Config.TerrainTiles[TileIndex].SurfaceData;
			if (MeshHits != null)
			{
				MeshHits.sharedMaterial = surfaceData != null ? surfaceData.Material : null;
			}
		}
	}

	/// <summary>
	/// Water blocks match every filter, so a query for any type also returns water tiles.
	/// </summary>
	public bool MatchesFilter(TerrainTile.ETileType filter) {
		return SurfaceType == filter || SurfaceType == TerrainTile.ETileType.Water;
	}

	/// <summary>
	/// Applies TileIndex. A water tile swaps the visible mesh for a WaterBlock child and returns
	/// without touching UVs. Any other type removes such a child, restores renderer and collider,
	/// sets the physics material and rewrites the mesh UVs from the atlas. Nothing happens without
	/// a mesh or Config.
	/// </summary>
	public void UpdateSurface() {
		if (Filter.sharedMesh == null || Config == null) {
			return;
		}

		if (TileIndex >= Config.TerrainTiles.Count)
		{
			// Falls back to tile 1 rather than failing on a stale index, so the next line needs at
			// least two tiles.
			TileIndex = 1;
		}

		SurfaceType = Config.TerrainTiles [TileIndex].TileType;
        if (SurfaceType == TerrainTile.ETileType.Water)
        {
			//create a water prefab if it doesn't exist
            WaterBlock waterBlockPrefab = Config.TerrainTiles[TileIndex].Block;
            // Compares prefab UIDs, so switching to a different water tile replaces the child
            // while reapplying the same one keeps it.
            if (Water != null && Water.UID != waterBlockPrefab.UID)
            {
				//must be another water block nuke it before changing type
                DestroyImmediate(Water.gameObject);
                Water = null;
            }
            if (Water == null)
            {
                Water = Instantiate(waterBlockPrefab, transform.position, transform.rotation);
                Water.transform.parent = transform;
                Water.transform.localPosition = Vector3.zero;
                Water.transform.localRotation = Quaternion.identity;

                //turn off rendering and colliders for the parent tile
                Filter.GetComponent<Renderer>().enabled = false;
                MeshHits.enabled = false;
            }
            // Water tiles get no UV update because their own mesh is hidden.
            return;
        }
        else if (Water != null)
        {
			//not water but has a water block, so destroy it
            DestroyImmediate(Water.gameObject);
            Water = null;
            Filter.GetComponent<Renderer>().enabled = true;
            MeshHits.enabled = true;
        }


        SurfaceData data = Config.TerrainTiles[TileIndex].SurfaceData;
        MeshHits.sharedMaterial = data != null ? data.Material : null;

		//apply uvs
		//cache base uvs if necessary
		if (baseUVs == null) {
            // The static baseUVs cache is shared by every block and filled only once, from the
            // first mesh seen here, so all blocks must share one vertex layout. Grid vertices
            // (0..15) and edge vertices (16..end) are each rescaled to 0..1 by InverseLerp between
            // the first and last UV of their range. Example: with uv[0] at (0.25,0.25) and uv[15]
            // at (0.75,0.75), a grid UV of (0.5,0.25) becomes (0.5,0).
            if (Filter.sharedMesh.uv != null)
            {


                //lookup where uv map is in config
                Vector2 baseUVsMin = Filter.sharedMesh.uv[0];
                Vector2 baseUVsMax = Filter.sharedMesh.uv[EdgeVertStartIdx - 1];
                baseUVs = Filter.sharedMesh.uv.Clone() as Vector2[];
                for (int uvIter = 0; uvIter < EdgeVertStartIdx; uvIter++)
                {
                    baseUVs[uvIter] = new Vector2(Mathf.InverseLerp(baseUVsMin.x, baseUVsMax.x, baseUVs[uvIter].x), Mathf.InverseLerp(baseUVsMin.y, baseUVsMax.y, baseUVs[uvIter].y));
                }

                baseUVsMin = Filter.sharedMesh.uv[EdgeVertStartIdx];
                baseUVsMax = Filter.sharedMesh.uv[baseUVs.Length - 1];
                for (int uvIter = EdgeVertStartIdx; uvIter < baseUVs.Length; uvIter++)
                {
                    baseUVs[uvIter] = new Vector2(Mathf.InverseLerp(baseUVsMin.x, baseUVsMax.x, baseUVs[uvIter].x), Mathf.InverseLerp(baseUVsMin.y, baseUVsMax.y, baseUVs[uvIter].y));
                }
            }
            else
            {
                // With no UVs to cache nothing can be mapped, so the surface is left as it is.
                return;
            }
		}

		Vector3[] verts = Filter.sharedMesh.vertices;

		Vector2[] uvs = new Vector2[baseUVs.Length];
		// Grid UVs are taken from the vertex x and z, and edge UVs from the cached base UVs.
		ApplyTileUVs (verts, baseUVs, ref uvs);

		//apply the uvs
		Filter.sharedMesh.uv = uvs;
	}

	/// <summary>
	/// Fills uvs from the atlas: edge vertices map into the first Edge-type tile's cell and grid
	/// vertices into this block's tile cell. Cells are located by row-major tile index with
	/// numTilesWide columns. The BaseUVs argument is used only when the static cache is still
	/// empty.
	/// </summary>
	public void ApplyTileUVs(Vector3[] verts, Vector2[]BaseUVs, ref Vector2[] uvs) {
		if (baseUVs == null) {
			baseUVs = BaseUVs;
		}

		//find the edge index, we'll set edge UVs to that
		int edgeTileIdx = 0;
		// The first Edge tile wins; with none, atlas cell 0 is used.
		for (int tileIter = 0; tileIter < Config.TerrainTiles.Count; tileIter++)
		{
			if (Config.TerrainTiles [tileIter].TileType == TerrainTile.ETileType.Edge) {
				edgeTileIdx = Config.TerrainTiles [tileIter].Index;
				break;
			}
		}

		int tileIndex = (TileIndex >= 0 && TileIndex < Config.TerrainTiles.Count) ? Config.TerrainTiles [TileIndex].Index : 0;
		//translate tiles to textures
		float xMult = (float)Config.SourceTexture.width / (float)Config.TextureSourceWidth;
		float yMult = (float)Config.SourceTexture.height / (float)Config.TextureSourceHeight;
		int texWidth = (int)(xMult * Config.TileWidth);
		int texHeight = (int)(yMult * Config.TileWidth);
		// Integer division, so this is already a whole count of tiles per row.
		int numTilesWide = Mathf.FloorToInt (Config.SourceTexture.width / texWidth);

		//convert ints to uv space
		float xWidth = (float)texWidth / (float)Config.SourceTexture.width;
		float yHeight = (float)texHeight / (float)Config.SourceTexture.height;

		//bleed off at the boundaries to bring out edges
		float xScale = ((texWidth - 4f)/Config.SourceTexture.width);
		// xScale is one cell minus four texels. Together with the two-texel offset, it keeps each
		// rect two texels away from its neighbours.
		float tileOffsetX = (edgeTileIdx % numTilesWide) * xWidth;

		float tileOffsetY = Mathf.FloorToInt (edgeTileIdx / numTilesWide) * yHeight;
		tileOffsetX += 2f/Config.SourceTexture.width;
		// Flips the row because UV y runs upward while atlas rows count from the top, so row r
		// spans 1-(r+1)*yHeight to 1-r*yHeight.
		tileOffsetY = 1f - tileOffsetY - yHeight;

		Rect edgeTileRect = new Rect (tileOffsetX, tileOffsetY, xScale, yHeight);
		int uvIter;

		// Mathf.Lerp clamps its factor to 0..1, so base UVs stay inside the edge cell.
		for (uvIter = EdgeVertStartIdx; uvIter < baseUVs.Length; uvIter++)
        {
			uvs [uvIter] = new Vector2 (Mathf.Lerp (edgeTileRect.xMin, edgeTileRect.xMax, baseUVs [uvIter].x), 
			                            Mathf.Lerp (edgeTileRect.yMin, edgeTileRect.yMax, baseUVs [uvIter].y));
        }

		//mesh block
		float offsetX = (tileIndex % numTilesWide)*xWidth;
		float offsetY = (Mathf.FloorToInt (tileIndex / numTilesWide)) * yHeight;
		offsetX += 2f/Config.SourceTexture.width;
		offsetY -= 2f/Config.SourceTexture.height;
		offsetY = 2f - offsetY - yHeight;
		// yHeight is reused here as the inset cell height, so it no longer holds the full cell
		// height used for the offsets above.
		yHeight = (texHeight - 4f)/Config.SourceTexture.height;
		Rect rect = new Rect (offsetX, offsetY, xScale, yHeight);

		// Vertex x and z serve directly as the lerp factors, so Lerp's clamp pins any vertex
		// outside 0..1 to the cell border.
		for (uvIter = 0; uvIter < EdgeVertStartIdx; uvIter++)
        {
			uvs [uvIter] = new Vector2 (Mathf.Lerp (rect.xMin, rect.xMax, verts [uvIter].x), 
			                            Mathf.Lerp (rect.yMin, rect.yMax, verts [uvIter].z));
        }

	}

	/// <summary>
	/// Restores consistency between this block and its children. It points the water child's parent
	/// block at that child and at the matching water tile, links split partners both ways, removes
	/// extra water or TerrainBlock children, and makes the collider share the render mesh. The
	/// terrain argument supplies the config that is searched for the water tile.
	/// </summary>
	public void PatchBlock(Terrain terrain)
    {
		//find out if there is a water block
        WaterBlock waterBlock = transform.GetComponentInChildren<WaterBlock>();
        if (waterBlock != null)
        {
            TerrainBlock other = waterBlock.transform.parent.GetComponent<TerrainBlock>();
            if (other != null)
            {
				//make sure the parent terrain block is pointing at the water block
                if (Water != waterBlock)
                {
                    other.Water = waterBlock;
                }

				//type and tile index
                other.SurfaceType = TerrainTile.ETileType.Water;

				//find the matching water tile in terrain config
                for (int tileIter = 0; tileIter < terrain.TerrainConfig.TerrainTiles.Count; tileIter++)
                {
                    TerrainTile tile = terrain.TerrainConfig.TerrainTiles[tileIter];
                    // Matches water tiles by prefab UID; TileIndex stays unchanged if none
                    // matches.
                    if (tile.TileType == TerrainTile.ETileType.Water && tile.Block.UID == waterBlock.UID)
                    {
                        other.TileIndex = tileIter;
                        break;
                    }
                }

            }
        }

		//find out if is split, if so, then one of the child components will be a terrain block
        TerrainBlock otherSplit = ObjectHelper.GetComponentInChildrenIgnoring<TerrainBlock>(transform, this);
        // Keeps an existing partner that is this block's transform parent, because a child half
        // finds no partner among its own children.
        if (otherSplit != OtherSplitBlock)
        {
			if (OtherSplitBlock == null || transform.parent != OtherSplitBlock.transform)
            {
				OtherSplitBlock = otherSplit;
            }
            else
            {
				otherSplit = OtherSplitBlock;
            }
        }
        if (otherSplit != null)
        {
            if (otherSplit.OtherSplitBlock != this)
            {
                otherSplit.OtherSplitBlock = this;
            }
            // Whichever of the render mesh and collider mesh is set is copied to the other,
            // preferring the render mesh.
            if (otherSplit.MeshHits != null && otherSplit.MeshHits.sharedMesh != otherSplit.Filter.sharedMesh)
            {
                if (otherSplit.Filter.sharedMesh != null)
                {
                    otherSplit.MeshHits.sharedMesh = otherSplit.Filter.sharedMesh;
                }
                else if (otherSplit.MeshHits.sharedMesh != null)
                {
                    otherSplit.Filter.sharedMesh = otherSplit.MeshHits.sharedMesh;
                }
            }
            
            // Both halves recompute their upper corner once they are linked.
            UpdateSplitCorner();
            otherSplit.UpdateSplitCorner();
        }

		//destroy duplicate trees and water blocks
        for (int blockIter = transform.childCount - 1; blockIter >= 0; blockIter--)
        {
            Transform child = transform.GetChild(blockIter);
            if (child != null)
            {
                // Any WaterBlock child other than Water, and any TerrainBlock child other than the
                // split partner, is treated as a duplicate.
                if (Water != null && Water.transform != child && child.GetComponent<WaterBlock>())
                {
                    DestroyImmediate(child.gameObject);
                    continue;
                }
                else if (OtherSplitBlock != null && OtherSplitBlock.transform != child && child.GetComponent<TerrainBlock>())
                {
                    DestroyImmediate(child.gameObject);
                }
            }
        }

        //set up hit mesh, optimization
        if (MeshHits != null && MeshHits.sharedMesh != Filter.sharedMesh)
        {
            if (Filter.sharedMesh != null)
            {
                MeshHits.sharedMesh = Filter.sharedMesh;
            }
            else if (MeshHits.sharedMesh != null)
            {
                Filter.sharedMesh = MeshHits.sharedMesh;
            }
        }
    }

    /// <summary>
    /// Finds the first grid corner, read through Terrain.Corners, whose XZ position lies more than
    /// 0.1 by SquareDistanceXZ from its unsplit spot, checked in the order (0,0), (TILE_SIZE,0),
    /// (TILE_SIZE,TILE_SIZE), (0,TILE_SIZE). It then stores the corner two steps further on.
    /// Returns true only when SplitUpperCorner changed. Example: if corner 1 has moved,
    /// SplitUpperCorner becomes IncCorner(1,2) = 3.
    /// </summary>
    public bool UpdateSplitCorner()
    {
        if (Filter == null)
        {
            return false;
        }

        Vector3[] verts = Filter.sharedMesh.vertices;
        int newCorner = -1;
        for (int cornerIter = 0; cornerIter < 4; cornerIter++)
        {
            Vector3 corner = verts[Terrain.Corners[cornerIter]];
            Vector3 cornerOffset = Vector3.zero;
            if (cornerIter == 0)
            {
                cornerOffset = new Vector3(0, 0, 0);
            }
            else if (cornerIter == 1)
            {
                cornerOffset = new Vector3(Terrain.TILE_SIZE, 0, 0);
            }
            else if (cornerIter == 2)
            {
                cornerOffset = new Vector3(Terrain.TILE_SIZE, 0, Terrain.TILE_SIZE);
            }
            else if (cornerIter == 3)
            {
                cornerOffset = new Vector3(0, 0, Terrain.TILE_SIZE);
            }
            if (corner.SquareDistanceXZ(cornerOffset) > 0.1f)
            {
                newCorner = cornerIter;
                int actualCorner = IncCorner(newCorner, 2);
                if (actualCorner != SplitUpperCorner)
                {
                    SplitUpperCorner = actualCorner;
                    return true;
                }
                // Only the first displaced corner is considered.
                break;
            }
        }
        return false;
    }

	//edge verts are verts 16 and above
	//--next edge coord = Edge#[idx]
	public bool RaiseTerrain(Vector3 sourcePos, float innerRadius, float outerRadius, float opacity)
    {
        // Raises each grid vertex by opacity*0.1 times a falloff that MathHelper.GetFraction gives
        // between outerRadius and innerRadius, clamped to 0..1. The rise is damped further within
        // outerRadius-innerRadius of the boundary when VertDistToBoundary is set, and heights are
        // floored at 0.5. Example: opacity 1 with full falloff and no damping lifts a vertex by
        // 0.1 per call.
        Vector3[] verts = Filter.sharedMesh.vertices;
		Vector3 blockPos = transform.position;
        float distToOuterBoundary = outerRadius - innerRadius;
        bool modified = false;
        for (int vertIter = 0; vertIter < verts.Length; vertIter++)
        {
            int edgeIter = vertIter - EdgeVertStartIdx;
            if (vertIter < EdgeVertStartIdx)
            {
                float dist = sourcePos.DistanceXZ(blockPos + verts[vertIter]);
                float adjustment = opacity * 0.1f * Mathf.Clamp01(MathHelper.GetFraction(dist, outerRadius, innerRadius));
                //only allow adjustement of verts within certain distance of boundary, avoid cliffs
                if (VertDistToBoundary != null)
                {
                    float distToBoundary = VertDistToBoundary[vertIter];
                    if (distToBoundary < distToOuterBoundary)
                    {
                        adjustment *= MathHelper.GetFraction(distToBoundary, 0f, distToOuterBoundary);
                    }
                }
                if (adjustment != 0f)
                {
                    modified = true;
                    //modify our verts
                    verts[vertIter].y += adjustment;
                    verts[vertIter].y = Mathf.Max(verts[vertIter].y, 0.5f);
                }
            }
            else if ((edgeIter % 8) >= 4)
            {
                // In each group of eight edge vertices, the last four copy the grid vertex listed
                // in Edges[group], so the edge follows the new heights. Grid vertices precede
                // edges in the array, so they are already updated. Example: vertex 29 is edge
                // index 13, group 1, slot 1, so it copies vertex 7.
                int edgeGroup = Mathf.FloorToInt(edgeIter / 8);
                int[] edges = Edges[edgeGroup];
                int edge = edges[(edgeIter % 8) - 4];
                verts[vertIter] = verts[edge];
            }
        }
        // Mesh.vertices returns a copy, so the edited array must be written back, and normals and
        // bounds recalculated, for the change to show.
        Filter.sharedMesh.vertices = verts;
        Filter.sharedMesh.RecalculateNormals();
		Filter.sharedMesh.RecalculateBounds();

        return modified;
    }

    //moves verts toward a target height, same falloff as RaiseTerrain
    public bool SetHeight(Vector3 sourcePos, float height, float innerRadius, float outerRadius, float opacity)
    {
        // Uses the same per-vertex step as RaiseTerrain but moves toward height with MoveTowards,
        // so a vertex never passes the target. Example: y 2, height 1 and step 0.1 give 1.9. The
        // 0.5 floor still applies, so targets below it are never reached.
        Vector3[] verts = Filter.sharedMesh.vertices;
        Vector3 blockPos = transform.position;
        float falloffWidth = outerRadius - innerRadius;
        bool changed = false;
        for (int vertIter = 0; vertIter < verts.Length; vertIter++)
        {
            int edgeIter = vertIter - EdgeVertStartIdx;
            if (vertIter >= EdgeVertStartIdx)
            {
                //edge verts copy their source vert
                if ((edgeIter % 8) >= 4)
                {
                    int[] edges = Edges[Mathf.FloorToInt(edgeIter / 8)];
                    verts[vertIter] = verts[edges[(edgeIter % 8) - 4]];
                }
                continue;
            }

            float step = opacity * 0.1f * Mathf.Clamp01(MathHelper.GetFraction(sourcePos.DistanceXZ(blockPos + verts[vertIter]), outerRadius, innerRadius));
            if (VertDistToBoundary != null && VertDistToBoundary[vertIter] < falloffWidth)
            {
                step *= MathHelper.GetFraction(VertDistToBoundary[vertIter], 0f, falloffWidth);
            }
            if (step != 0f)
            {
                changed = true;
                float newY = Mathf.MoveTowards(verts[vertIter].y, height, step);
                verts[vertIter].y = Mathf.Max(newY, 0.5f);
            }
        }
        Filter.sharedMesh.vertices = verts;
        Filter.sharedMesh.RecalculateNormals();
        Filter.sharedMesh.RecalculateBounds();

        return changed;
    }

    /// <summary>
    /// Averages the y of the four grid corners only; inner vertices are ignored.
    /// </summary>
    public float GetAverageHeight() {
        Vector3[] verts = Filter.sharedMesh.vertices;
        float average = 0f;
        for (int iter = 0; iter < _corners.Length; iter++) {
            average += verts[_corners[iter]].y;
        }
        average /= 4f;
        return average;
    }

    public void GetCorners(out Vector3 corner1, out Vector3 corner2, out Vector3 corner3, out Vector3 corner4) {
        Vector3[] verts = Filter.sharedMesh.vertices;
        corner1 = verts[_corners[0]];
        corner2 = verts[_corners[1]];
        corner3 = verts[_corners[2]];
        corner4 = verts[_corners[3]];
    }

    /// <summary>
    /// Adds with a single wrap, valid while corner+inc is at most 7. Example: IncCorner(3,2) gives
    /// 1.
    /// </summary>
    public static int IncCorner(int corner, int inc) {
        int next = corner + inc;
        return next > 3 ? next - 4 : next;
    }

    /// <summary>
    /// Subtracts with a single wrap. Example: DecCorner(0,1) gives 3.
    /// </summary>
    public static int DecCorner(int corner, int dec) {
        int next = corner - dec;
        return next < 0 ? next + 4 : next;
    }

    /// <summary>
    /// On a split block, the two edges after the upper corner count as folded. Example:
    /// SplitUpperCorner 3 folds edges 0 and 1.
    /// </summary>
    public bool EdgeIsFolded(int edgeIdx) {
        return IsSplit && (edgeIdx == IncCorner(SplitUpperCorner, 1) || edgeIdx == IncCorner(SplitUpperCorner, 2));
    }

    /// <summary>
    /// Snaps each tree to this block's collider by casting down from 10 above its position for 20
    /// units, which finds surfaces within 10 above or below it. Trees that miss keep their height,
    /// and null entries are skipped.
    /// </summary>
    public void UpdateTrees() {
        foreach (TerrainProp prop in Trees) {
            if (prop != null) {
                Vector3 pos = prop.transform.position;
                Ray ray = new Ray(pos + new Vector3(0, 10, 0), Vector3.down);
                RaycastHit hit;
                if (MeshHits.Raycast (ray, out hit, 20f)) {
                    pos.y = hit.point.y;
                    prop.transform.position = pos;
                }
            }
        }
    }

	/// <summary>
	/// Grid vertices 0..15 form a row-major 4x4 layout. Each Edge array walks one side of it, and
	/// consecutive sides share a corner.
	/// </summary>
	public static int EdgeVertStartIdx = 16;
	public static int[] Edge1 = new int[4]{ 0, 1, 2, 3 };
	public static int[] Edge2 = new int[4]{ 3, 7, 11, 15 };
	public static int[] Edge3 = new int[4]{ 15, 14, 13, 12 };
	public static int[] Edge4 = new int[4]{ 12, 8, 4, 0 };

	public static int[][] Edges = new int[][] { Edge1, Edge2, Edge3, Edge4 };

    /// <summary>
    /// Grid corner vertices, in the order GetCorners returns them.
    /// </summary>
    static int[] _corners = new int[] { 0, 3, 15, 12 };

    /// <summary>
    /// Emits grass by raycasting down onto the Floor layer from 20 above the block. A split block
    /// gets up to three particles near its centre, and an unsplit block up to three along the x
    /// midline and three along the z midline, each kept with chance probability. Particles get
    /// infinite lifetime and the system's start size and colour. The index range from the old to
    /// the new particle count is recorded for ball collisions.
    /// </summary>
    public void AddGrassParticles(ParticleSystem Particles, ParticleSystem ReflectiveParticles, float probability)
    {
        Vector3 pos = transform.position + new Vector3(0, 20, 0);
        Vector3 offset = new Vector3(0, 0.5f, 0);
        _grassParticleSystem = Particles;
        int oldCount = Particles.particleCount;
        Quaternion orientation = transform.rotation;
        float rot = 0;
        int layerMask = MiscHelper.GetLayerMask("Floor");
        if (IsSplit)
        {
            Vector3 focal = pos + (orientation * new Vector3(0.5f, 0f, 0.5f));
            // Turns by SplitUpperCorner quarter turns plus 45 degrees, then moves the focal point
            // 0.15 back along that direction from the block centre. Example: SplitUpperCorner 1
            // gives -45 degrees.
            float splitRot = (-SplitUpperCorner * 90) + 45 + rot;
            Quaternion rotation = Quaternion.Euler(0f, splitRot, 0f);
            Vector3 backToCenter = rotation * Vector3.back;
            focal += backToCenter * 0.15f;
            RaycastHit hit;
            if (RaycastExt.SafeRaycast(focal, Vector3.down, out hit, 20f, layerMask))
            {
                //initially only straight to ground
                ParticleSystem.EmitParams emit = new ParticleSystem.EmitParams();
                Vector3 normPull = Particles.transform.InverseTransformPoint(hit.point + offset);
                emit.position = normPull;
                emit.velocity = Vector3.zero;
                emit.startSize = _grassParticleSystem.startSize;
                emit.startLifetime = float.MaxValue;
                emit.startColor = (Color32)_grassParticleSystem.startColor;
                emit.rotation3D = new Vector3(UnityEngine.Random.Range(-10, 10), splitRot, 0f);
                // Only this first particle is also sent to ReflectiveParticles.
                if (UnityEngine.Random.value <= probability)
                {
                    Particles.Emit(emit, 1);
                    if (ReflectiveParticles != null)
                    {
                        ReflectiveParticles.Emit(emit, 1);
                    }
                }

                //add some normalized particles too
                emit.startSize *= 0.75f;
                // The two extra particles are 0.75 size, offset 0.2 along one diagonal and -0.02
                // along the other, lowered 0.2, with yaws 0 and 90.
                rotation = Quaternion.Euler(0f, splitRot + 45, 0f);
                backToCenter = rotation * Vector3.back;
                rotation = Quaternion.Euler(0f, splitRot - 45, 0f);
                Vector3 backToCenter2 = rotation * Vector3.back;

                if (UnityEngine.Random.value <= probability)
                {
                    emit.position = normPull + (backToCenter * -0.02f) + (backToCenter2 * 0.2f) - new Vector3(0f, 0.2f, 0f);
                    emit.rotation3D = new Vector3(0f, rot, 0f);
                    Particles.Emit(emit, 1);
                }



                if (UnityEngine.Random.value <= probability)
                {
                    //opposite direction particle
                    emit.position = normPull + (backToCenter2 * -0.02f) + (backToCenter * 0.2f) - new Vector3(0f, 0.2f, 0f);
                    emit.rotation3D = new Vector3(0f, 90 + rot, 0f);
                    Particles.Emit(emit, 1);
                }
            }


        }
        else
        {
            int middleIdx = 0;
            // xIter takes 0.17, 0.50 and 0.83 before passing 1, giving three samples. Only the
            // outer two, middleIdx 0 and 2, are mirrored into ReflectiveParticles.
            for (float xIter = 0.17f; xIter < 1f; xIter += 0.33f)
            {
                Vector3 focal = pos + (orientation * new Vector3(xIter, 0f, 0.5f));
                RaycastHit hit;
                // The probability test runs first, so a skipped sample costs no raycast; middleIdx
                // still advances either way.
                if ((UnityEngine.Random.value <= probability) && RaycastExt.SafeRaycast(focal, Vector3.down, out hit, 20f, layerMask))
                {
                    ParticleSystem.EmitParams emit = new ParticleSystem.EmitParams();
                    emit.position = Particles.transform.InverseTransformPoint(hit.point + offset);
                    emit.velocity = Vector3.zero;
                    emit.startSize = _grassParticleSystem.startSize;
                    emit.startLifetime = float.MaxValue;
                    emit.startColor = (Color32)_grassParticleSystem.startColor;
                    float orientOffset = UnityEngine.Random.value > 0.5f ? 180 : 0;
                    // Yaw near 90 with a random 180-degree flip for this row; the z row below uses
                    // yaw near 0.
                    emit.rotation3D = new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(80, 100) + orientOffset + rot, 0f);
                    Particles.Emit(emit, 1);
                    if (middleIdx == 0 || middleIdx == 2)
                    {
                        if (ReflectiveParticles != null)
                        {
                            ReflectiveParticles.Emit(emit, 1);
                        }
                    }
                }

                middleIdx++;
            }
            middleIdx = 0;
            for (float zIter = 0.17f; zIter < 1f; zIter += 0.33f)
            {
                Vector3 focal = pos + (orientation * new Vector3(0.5f, 0f, zIter));
                RaycastHit hit;
                if ((UnityEngine.Random.value <= probability) && RaycastExt.SafeRaycast(focal, Vector3.down, out hit, 20f, layerMask))
                {
                    ParticleSystem.EmitParams emit = new ParticleSystem.EmitParams();
                    emit.position = Particles.transform.InverseTransformPoint(hit.point + offset);
                    emit.velocity = Vector3.zero;
                    emit.startSize = _grassParticleSystem.startSize;
                    emit.startLifetime = float.MaxValue;
                    emit.startColor = (Color32)_grassParticleSystem.startColor;
                    float orientOffset = UnityEngine.Random.value > 0.5f ? 180 : 0;
                    emit.rotation3D = new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10) + orientOffset + rot, 0f);
                    Particles.Emit(emit, 1);
                    if (middleIdx == 0 || middleIdx == 2)
                    {
                        if (ReflectiveParticles != null)
                        {
                            ReflectiveParticles.Emit(emit, 1);
                        }
                    }
                }

                middleIdx++;
            }
        }

        // The range is overwritten only when something was emitted, so a call that emits nothing
        // keeps the previous range.
        int particlesAdded = Particles.particleCount - oldCount;
        if (particlesAdded > 0)
        {
            _grassPartStartIdx = oldCount;
            _grassPartEndIdx = Particles.particleCount;
        }
    }

    /// <summary>
    /// Starts tracking only when no ball is tracked yet and grass exists; the coroutine stops by
    /// itself once OnCollisionExit clears the ball.
    /// </summary>
    void OnCollisionEnter(Collision collisionInfo)
    {

        if (_collidingBall == null && _grassParticleSystem != null)
        {
            GolfBall ball = collisionInfo.collider.GetComponent<GolfBall>();
            if (ball != null)
            {
                _collidingBall = collisionInfo.transform;
                StartCoroutine(UpdateBallCollision());
            }
        }
    }

    void OnCollisionExit(Collision collisionInfo)
    {
        if (collisionInfo.transform == _collidingBall)
        {
            _collidingBall = null;
        }
    }

    /// <summary>
    /// Each frame while the ball is in contact, reads all particles, shrinks this block's grass
    /// within 0.5 XZ of the ball, and writes them back if any changed. MapValueOntoRange maps
    /// distance 0.1..0.5 onto 0.2..1 of the start size. Sizes only ever shrink here, so flattened
    /// grass stays small.
    /// </summary>
    IEnumerator UpdateBallCollision()
    {
        // Reallocates the buffer only when the particle count has changed since it was last sized.
        if (_grassParticles == null || _grassParticles.Length != _grassParticleSystem.particleCount)
        {
            _grassParticles = new ParticleSystem.Particle[_grassParticleSystem.particleCount];
            _grassParticleSystem.GetParticles(_grassParticles);
        }
        while (_collidingBall != null)
        {
            _grassParticleSystem.GetParticles(_grassParticles);
            Vector3 ballPos = _collidingBall.transform.position;
            float MaxPartDist = 0.5f;
            float MaxPartDistSquared = MaxPartDist * MaxPartDist;
            bool modified = false;
            for (int partIter = _grassPartStartIdx; partIter < _grassPartEndIdx; partIter++)
            {
                float distSqr = ballPos.SquareDistanceXZ(_grassParticles[partIter].position);
                if (distSqr < MaxPartDistSquared && _collidingBall != null)
                {
                    float dist = Mathf.Sqrt(distSqr);
                    float newSize = MathHelper.MapValueOntoRange(dist, 0.1f, MaxPartDist, 0.2f, 1f) * _grassParticleSystem.startSize;
                    if (newSize < _grassParticles[partIter].startSize)
                    {
                        modified = true;
                        _grassParticles[partIter].startSize = newSize;
                    }
                }
            }

            if (modified)
            {
                _grassParticleSystem.SetParticles(_grassParticles, _grassParticles.Length);
            }
            yield return null;
        }
    }
}
