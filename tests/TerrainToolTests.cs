/*
 * Tests terrain editing on hand-built tiles. Config boots the world and builds a TerrainConfig
 * with a 512-pixel sheet and four tile types. Block builds a TerrainBlock whose 48-vertex mesh is
 * a 4 by 4 top grid plus a skirt laid out through TerrainBlock.Edges. The tests cover UV mapping,
 * water, patching of child objects, split corners, raising and levelling with falloff, corner and
 * filter queries, trees, regions, island merging and tangent solving, and assert the resulting
 * heights, UVs and links. Config clears the static TerrainBlock.baseUVs, so a value left by
 * another test is not reused.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TerrainToolTests
{
    // A sheet of 8 by 8 tiles of 64 pixels; tiles: edge (sheet tile 0), grass (5), water, out of bounds.
    private static TerrainConfig Config()
    {
        World.Boot();
        TerrainBlock.baseUVs = null;
        TerrainConfig config = new GameObject("Config").AddComponent<TerrainConfig>();
        config.SourceTexture = new Texture2D(512, 512);
        config.TextureSourceWidth = config.TextureSourceHeight = 512;
        WaterBlock water = new GameObject("WaterPrefab").AddComponent<WaterBlock>();
        TerrainTile.ETileType[] types = { TerrainTile.ETileType.Edge, TerrainTile.ETileType.Grass, TerrainTile.ETileType.Water, TerrainTile.ETileType.OutOfBounds };
        for (int i = 0; i < types.Length; ++i)
        {
            SurfaceData surface = ScriptableObject.CreateInstance<SurfaceData>();
            surface.Material = new PhysicMaterial();
            // Index is i * 5 % 15, which gives 0, 5, 10, 0: water takes sheet tile 10, and out of
            // bounds shares tile 0 with edge. All four tiles share one WaterBlock.
            config.TerrainTiles.Add(new TerrainTile { TileType = types[i], Index = i * 5 % 15, SurfaceData = surface, Block = water });
        }
        return config;
    }

    // A tile as the editor makes it: a 4 by 4 surface grid at height 1 (index z * 4 + x), then its
    // skirt: a side's four vertices at the bottom, then four copying that side of the surface.
    private static TerrainBlock Block(TerrainConfig config)
    {
        Vector3[] verts = new Vector3[48];
        Vector2[] uv = new Vector2[48];
        for (int i = 0; i < 48; ++i)
        {
            // Top vertex i sits at x = i % 4 / 3 and z = i / 4 / 3, with integer division before
            // the float divide; for i = 5 that is (0.333, 0.333). Skirt vertex i belongs to side
            // (i - 16) / 8 and copies that side's edge vertex i % 4.
            Vector3 top = i < 16 ? new Vector3(i % 4 / 3f, 1f, i / 4 / 3f) : verts[TerrainBlock.Edges[(i - 16) / 8][i % 4]];
            // In each group of eight skirt vertices, the first four (i % 8 < 4) drop to height 0
            // and the next four stay on the surface. So vertex 16 is at 0, and vertex 20 copies
            // Edges[0][0] at full height.
            verts[i] = i >= 16 && i % 8 < 4 ? new Vector3(top.x, 0f, top.z) : top;
            // Skirt UVs are set to (i, i) so the test can see whether UpdateSurface rewrites them.
            uv[i] = i < 16 ? new Vector2(top.x, top.z) : new Vector2(i, i);
        }
        GameObject go = new GameObject("Block", typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
        TerrainBlock block = go.AddComponent<TerrainBlock>();
        block.Config = config;
        block.Filter = go.GetComponent<MeshFilter>();
        block.MeshHits = go.GetComponent<MeshCollider>();
        // The filter and the collider share one mesh: two triangles over corners 0, 12, 15 and 3.
        block.Filter.sharedMesh = block.MeshHits.sharedMesh = new Mesh { vertices = verts, uv = uv, triangles = new[] { 0, 12, 15, 0, 15, 3 } };
        return block;
    }

    private static float[] Heights(TerrainBlock block, params int[] verts)
    {
        Vector3[] v = block.Filter.sharedMesh.vertices;
        // Heights are rounded to four decimals so that float noise does not break exact
        // comparisons.
        return verts.Select(i => (float)System.Math.Round(v[i].y, 4)).ToArray();
    }

    [Fact]
    public void UpdateSurfaceMapsTheTileFromTheSheetAndGivesWaterItsBlock()
    {
        TerrainConfig config = Config();
        TerrainBlock block = Block(config);
        block.TileIndex = 1;
        block.UpdateSurface();
        // The collider takes the grass tile's physic material.
        Assert.Same(config.TerrainTiles[1].SurfaceData.Material, block.MeshHits.sharedMaterial);
        Vector2[] uv = block.Filter.sharedMesh.uv;
        // In pixels: sheet tile 5 (column 5, top row) inset by 2 (v wraps); the skirt's corner in tile 0.
        Assert.Equal((322f, 450f, 62f, 512f), (uv[0].x * 512f, uv[0].y % 1f * 512f, uv[47].x * 512f, uv[47].y * 512f));

        // On a water tile the block gets a water child parented under it and hides its own
        // renderer and collider.
        block.TileIndex = 2;
        block.UpdateSurface();
        Assert.True(block.IsWater && block.Water.transform.parent == block.transform);
        Assert.False(block.Renderer.enabled || block.MeshHits.enabled);
        // Index 9 is beyond the four tiles; the assertions expect the index to fall back to 1 and
        // the block to show as land again.
        block.TileIndex = 9;
        block.UpdateSurface();
        Assert.Equal((1, false, true, true), (block.TileIndex, block.IsWater, block.Renderer.enabled, block.MeshHits.enabled));
    }

    [Fact]
    public void PatchBlockRelinksWaterAndTheSplitHalfAndDropsDuplicates()
    {
        TerrainConfig config = Config();
        TerrainBlock block = Block(config);
        // A copy of the shared water prefab, made a child of the block below.
        WaterBlock water = Object.Instantiate(config.TerrainTiles[2].Block);
        TerrainBlock half = Block(config);
        TerrainBlock duplicate = Block(config);
        foreach (Component child in new Component[] { water, half, duplicate })
        {
            child.transform.SetParent(block.transform, false);
        }
        // The half has no collider mesh; PatchBlock is expected to give it the filter's mesh.
        half.MeshHits.sharedMesh = null;

        // The expected result: the water child is adopted at index 2, the half is linked both
        // ways, and the full copy is destroyed.
        block.PatchBlock(config.gameObject.AddComponent<Terrain>());
        Assert.Equal((water, TerrainTile.ETileType.Water, 2), (block.Water, block.SurfaceType, block.TileIndex));
        Assert.True(block.OtherSplitBlock == half && half.OtherSplitBlock == block && block.IsSplitParent() && half.IsSplitChild());
        Assert.Same(half.Filter.sharedMesh, half.MeshHits.sharedMesh);
        // Unity's overloaded == makes a destroyed object compare equal to null.
        Assert.True(duplicate == null);
    }

    [Fact]
    public void ASplitCornerIsTheOneOppositeTheFirstMovedCorner()
    {
        TerrainBlock block = Block(Config());
        // On the flat block no corner has moved, so the call returns false.
        Assert.False(block.UpdateSplitCorner());
        Vector3[] v = block.Filter.sharedMesh.vertices;
        // Vertex 3, a corner, is raised to 3 and pulled inward. The call then returns true with
        // SplitUpperCorner 3, and a repeat call with no further change returns false.
        v[3] = new Vector3(0.5f, 3f, 0.5f);
        block.Filter.sharedMesh.vertices = v;
        Assert.True(block.UpdateSplitCorner());
        Assert.Equal(3, block.SplitUpperCorner);
        Assert.False(block.UpdateSplitCorner());
    }

    [Fact]
    public void RaiseTerrainFallsOffIsDampedNearTheBoundaryAndNeverGoesBelowHalf()
    {
        TerrainBlock block = Block(Config());
        // Source at the origin, inner radius 0.5, outer radius 1.5, amount 1. Vertex 0 gains 0.1.
        // Vertices 3 and 15 gain 0.1 * (1.5 - d) / (1.5 - 0.5) for d of 1 and 1.41, which gives
        // 0.05 and 0.0086. Skirt copy 20 follows vertex 0, and bottom vertex 16 stays at 0.
        Assert.True(block.RaiseTerrain(Vector3.zero, 0.5f, 1.5f, 1f));
        // Corners 0, 1 and 1.41 from the source; vertex 20 is the skirt's copy of vertex 0.
        Assert.Equal(new[] { 1.1f, 1.05f, 1.0086f, 1.1f, 0f }, Heights(block, 0, 3, 15, 20, 16));
        // A source far outside the tile changes nothing and returns false.
        Assert.False(block.RaiseTerrain(new Vector3(5f, 0f, 5f), 0.5f, 1.5f, 1f));
        // With every top vertex 0.5 from the boundary, vertex 0 gains only 0.05 more, to 1.15.
        block.VertDistToBoundary = Enumerable.Repeat(0.5f, 16).ToArray();
        block.RaiseTerrain(Vector3.zero, 0.5f, 1.5f, 1f);
        Assert.Equal(1.15f, Heights(block, 0)[0]);
        // A large negative amount stops at 0.5, and the skirt copy follows it.
        block.RaiseTerrain(Vector3.zero, 0.5f, 1.5f, -40f);
        Assert.Equal(new[] { 0.5f, 0.5f }, Heights(block, 0, 20));
    }

    [Fact]
    public void SetHeightStepsTowardTheHeightWithoutPassingItOrHalf()
    {
        TerrainBlock block = Block(Config());
        // The first step toward 1.25 rises by the same falloff amounts as raising.
        Assert.True(block.SetHeight(Vector3.zero, 1.25f, 0.5f, 1.5f, 1f));
        Assert.Equal(new[] { 1.1f, 1.05f, 1.1f }, Heights(block, 0, 3, 20));
        // Repeated steps stop at 1.25 without overshooting, and a target of 0 with a large step
        // stops at 0.5.
        for (int i = 0; i < 5; ++i)
        {
            block.SetHeight(Vector3.zero, 1.25f, 0.5f, 1.5f, 1f);
        }
        Assert.Equal(1.25f, Heights(block, 0)[0]);
        block.SetHeight(Vector3.zero, 0f, 0.5f, 1.5f, 40f);
        Assert.Equal(0.5f, Heights(block, 0)[0]);
    }

    [Fact]
    public void CornersAverageFoldedEdgesAndFilters()
    {
        TerrainBlock block = Block(Config());
        Vector3[] v = block.Filter.sharedMesh.vertices;
        v[12].y = 5f;
        block.Filter.sharedMesh.vertices = v;
        // The average uses the four corners: (1 + 1 + 1 + 5) / 4 = 2. All sixteen top vertices
        // would give 1.25.
        Assert.Equal(2f, block.GetAverageHeight());
        Vector3 a, b, c, d;
        block.GetCorners(out a, out b, out c, out d);
        // Corners come back in the order 0, 3, 15, 12.
        Assert.Equal(new[] { v[0], v[3], v[15], v[12] }, new[] { a, b, c, d });

        Assert.False(block.EdgeIsFolded(0));
        // The block is made its own split partner with upper corner 3, so that only edges 0 and 1
        // fold.
        block.OtherSplitBlock = block;
        block.SplitUpperCorner = 3;
        Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(0, 4).Select(block.EdgeIsFolded));

        block.SurfaceType = TerrainTile.ETileType.Grass;
        Assert.Equal((true, false), (block.MatchesFilter(TerrainTile.ETileType.Grass), block.MatchesFilter(TerrainTile.ETileType.Sand)));
        // Water is expected to match a Sand filter too, while grass matches only grass.
        block.SurfaceType = TerrainTile.ETileType.Water;
        Assert.True(block.MatchesFilter(TerrainTile.ETileType.Sand));
    }

    [Fact]
    public void TreesAreSetOnTheTileSurfaceWithinReach()
    {
        TerrainBlock block = Block(Config());
        foreach (float y in new[] { 4f, 12f })
        {
            block.Trees.Add(new GameObject("Tree").AddComponent<TerrainProp>());
            block.Trees.Last().transform.position = new Vector3(0.5f, y, 0.5f);
        }
        // The tree at height 4 is set onto the surface at 1, while the tree at 12 is beyond reach
        // and left where it was.
        block.UpdateTrees();
        Assert.Equal(new[] { 1f, 12f }, block.Trees.Select(t => (float)System.Math.Round(t.transform.position.y, 4)));
    }

    [Fact]
    public void TheConfigFindsSurfacesAndOutOfBoundsTiles()
    {
        TerrainConfig config = Config();
        Assert.Same(config.TerrainTiles[1].SurfaceData, config.GetSurfaceDataFromIndex(1));
        Assert.Null(config.GetSurfaceDataFromIndex(4));
        Assert.Same(config.TerrainTiles[2].SurfaceData, config.GetSurfaceDataFromSurfaceType(TerrainTile.ETileType.Water));
        Assert.Null(config.GetSurfaceDataFromSurfaceType(TerrainTile.ETileType.Sand));
        // Index 1, grass, is in bounds; 3, the out-of-bounds tile, is not; and -1 is also treated
        // as out of bounds.
        Assert.Equal(new[] { false, true, true }, new[] { 1, 3, -1 }.Select(config.TileIsOutOfBounds));
    }

    [Fact]
    public void ARegionIsMadeInTheEditorAndTellsInsideFromOutsideInPlay()
    {
        World.Boot();
        Resources.Register("TerrainRegionMaterial", new Material(Shader.Find("Region")));
        TerrainRegion region = null;
        // Outside play, as in the editor: no messages.
        Engine.BuildAssets(() => region = TerrainRegion.CreateRegion());
        Assert.Same(region.MeshData, region.GetComponent<MeshFilter>().sharedMesh);
        region.AddPoint(new Vector3(0f, 0f, 0f));
        region.AddPoint(new Vector3(4f, 0f, 4f));
        region.AddPoint(new Vector3(0f, 0f, 4f));
        // Inserting at 1 puts (4, 0, 0) second. Index 9 is past the four points, so (2, 0, 2) is
        // appended, which gives the x order 0, 4, 4, 0, 2.
        region.InsertPoint(new Vector3(4f, 0f, 0f), 1);
        region.InsertPoint(new Vector3(2f, 0f, 2f), 9);
        Assert.Equal(new[] { 0f, 4f, 4f, 0f, 2f }, region.Points.Select(p => p.x));
        Assert.Equal(new[] { 8, 9, 0, 9, 1, 0 }, region.MeshData.triangles.Skip(24).Take(6));

        region.transform.position = new Vector3(10f, 0f, 0f);
        TerrainRegion placed = Object.Instantiate(region);
        // The copy made in play hides its renderer.
        Assert.False(placed.GetComponent<MeshRenderer>().enabled);
        // Inside, in the notch that the fifth point cuts, and outside.
        Assert.Equal(new[] { true, false, false }, new[] { new Vector3(13f, 5f, 1f), new Vector3(10.5f, 0f, 2f),
            new Vector3(3f, 0f, 1f) }.Select(placed.PointInPolygon));
    }

    [Fact]
    public void IslandsJoinUnderOneRootWithAllTheirBlocks()
    {
        TerrainIsland[] islands = Enumerable.Range(0, 3).Select(i => new TerrainIsland()).ToArray();
        foreach (TerrainIsland island in islands)
        {
            // Each island starts with one inner block and one boundary block; nulls still count.
            island.InnerBlocks.Add(null);
            island.BoundaryBlocks.Add(null);
        }
        islands[1].ReparentIslands(islands[0]);
        islands[2].ReparentIslands(islands[1]);
        // The last call would close a cycle. Island 0 is left without a parent, and both others
        // point to it directly.
        islands[0].ReparentIslands(islands[2]);
        Assert.Equal(new[] { null, islands[0], islands[0] }, islands.Select(i => i.ParentIsland));

        List<TerrainIsland> final = new List<TerrainIsland>();
        foreach (TerrainIsland island in islands)
        {
            // Only the root ends up in final, holding all three islands' blocks.
            island.JoinIsland(final);
        }
        Assert.Same(islands[0], final.Single());
        Assert.Equal((3, 3), (final[0].InnerBlocks.Count, final[0].BoundaryBlocks.Count));
    }

    [Fact]
    public void TangentsFollowTheUDirectionWithHandednessAndDegenerateUVsGiveOnes()
    {
        Mesh mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.forward, Vector3.right }, triangles = new[] { 0, 1, 2 } };
        mesh.RecalculateNormals();
        // UVs along x and z, all at 0 (NaN becomes 1), then mirrored in u (so is the handedness).
        Vector4[] expected = { new Vector4(1f, 0f, 0f, -1f), new Vector4(1f, 1f, 1f, 1f), new Vector4(-1f, 0f, 0f, 1f) };
        // u runs 1, 0, -1, and expected[1 - u] picks index 0, 1 and 2 in turn.
        for (int u = 1; u >= -1; --u)
        {
            // u * u keeps the second vertex's v at 1 for u of 1 and -1, and makes every UV zero
            // when u is 0.
            mesh.uv = new[] { Vector2.zero, new Vector2(0f, u * u), new Vector2(u, 0f) };
            TangentSolver.calculateMeshTangents(mesh);
            Assert.Equal(expected[1 - u], mesh.tangents[0]);
        }
    }
}
