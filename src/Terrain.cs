using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a hole or menu terrain: parent of its TerrainBlocks (and of the GolfHole), beside its
/// TerrainConfig. It announces itself through the static events so that the loading screen waits
/// for it: enabled, then created once its grass is placed, and destroyed.
/// </summary>
public class Terrain : MonoBehaviour
{
    /// <summary>
    /// Edge length of one tile in world units.
    /// </summary>
    public const float TILE_SIZE = 1f;

    /// <summary>
    /// Indices of the four corner vertices in a block's 4 by 4 surface grid, in the order (0,0),
    /// (T,0), (T,T), (0,T).
    /// </summary>
    public static int[] Corners = new int[] { 0, 3, 15, 12 };

    public static event Action<Terrain> OnTerrainEnabled;
    public static event Action<Terrain> OnTerrainCreated;
    public static event Action<Terrain> OnTerrainDestroyed;

    /// <summary>
    /// Effects played where the ball lands on, or is hit from, a surface type.
    /// </summary>
    [Serializable]
    public class SurfaceFx
    {
        public TerrainTile.ETileType SurfaceType;
        public ParticleSystem ImpactFx;
        public ParticleSystem ShootFx;
    }

    /// <summary>
    /// Found on the same object in Awake when not set.
    /// </summary>
    public TerrainConfig TerrainConfig;

    public List<SurfaceFx> SurfaceEffects = new List<SurfaceFx>();

    /// <summary>
    /// Shared particle systems that hold the grass tufts of every long-grass block. Without
    /// GrassParticles no grass is placed.
    /// </summary>
    public ParticleSystem GrassParticles;
    public ParticleSystem ReflectiveGrassParticles;
    [Range(0, 1)]
    public float GrassProbability = 1f;

    private bool _created = false;

    void Awake()
    {
        if (TerrainConfig == null)
        {
            TerrainConfig = GetComponent<TerrainConfig>();
        }
    }

    void OnEnable()
    {
        // Only a terrain still being built is waited for; a re-enabled one is already done.
        if (!_created && OnTerrainEnabled != null)
        {
            OnTerrainEnabled(this);
        }
    }

    void Start()
    {
        if (GrassParticles != null)
        {
            TerrainBlock[] blocks = GetComponentsInChildren<TerrainBlock>();
            for (int i = 0; i < blocks.Length; ++i)
            {
                TerrainBlock block = blocks[i];
                if (block.SurfaceType == TerrainTile.ETileType.LongGrass && !block.IsWater)
                {
                    block.AddGrassParticles(GrassParticles, ReflectiveGrassParticles, GrassProbability);
                }
            }
        }

        _created = true;
        if (OnTerrainCreated != null)
        {
            OnTerrainCreated(this);
        }
    }

    void OnDestroy()
    {
        if (OnTerrainDestroyed != null)
        {
            OnTerrainDestroyed(this);
        }
    }

    /// <summary>
    /// The x and z extent of the tiles under this terrain: Rect.x and Rect.y hold world x and z.
    /// With no blocks, an empty rect at the terrain's position.
    /// </summary>
    public Rect GetBounds()
    {
        TerrainBlock[] blocks = GetComponentsInChildren<TerrainBlock>();
        if (blocks.Length == 0)
        {
            Vector3 pos = transform.position;
            return new Rect(pos.x, pos.z, 0f, 0f);
        }

        float minX = float.MaxValue;
        float minZ = float.MaxValue;
        float maxX = float.MinValue;
        float maxZ = float.MinValue;
        for (int i = 0; i < blocks.Length; ++i)
        {
            Transform t = blocks[i].transform;
            // A block's origin is its (0,0) corner and the tile spans TILE_SIZE along local x and z.
            for (int corner = 0; corner < 4; ++corner)
            {
                float x = (corner == 1 || corner == 2) ? TILE_SIZE : 0f;
                float z = (corner == 2 || corner == 3) ? TILE_SIZE : 0f;
                Vector3 p = t.TransformPoint(new Vector3(x, 0f, z));
                minX = Mathf.Min(minX, p.x);
                maxX = Mathf.Max(maxX, p.x);
                minZ = Mathf.Min(minZ, p.z);
                maxZ = Mathf.Max(maxZ, p.z);
            }
        }
        return new Rect(minX, minZ, maxX - minX, maxZ - minZ);
    }

    /// <summary>
    /// May return null: unknown tile index or no effect for that surface.
    /// </summary>
    public ParticleSystem GetImpactFxForSurface(int tileIndex)
    {
        SurfaceFx fx = GetSurfaceFx(tileIndex);
        return fx != null ? fx.ImpactFx : null;
    }

    /// <summary>
    /// May return null: unknown tile index or no effect for that surface.
    /// </summary>
    public ParticleSystem GetShootFxForSurface(int tileIndex)
    {
        SurfaceFx fx = GetSurfaceFx(tileIndex);
        return fx != null ? fx.ShootFx : null;
    }

    private SurfaceFx GetSurfaceFx(int tileIndex)
    {
        if (TerrainConfig == null || tileIndex < 0 || tileIndex >= TerrainConfig.TerrainTiles.Count)
        {
            return null;
        }

        TerrainTile tile = TerrainConfig.TerrainTiles[tileIndex];
        if (tile == null)
        {
            return null;
        }

        for (int i = 0; i < SurfaceEffects.Count; ++i)
        {
            if (SurfaceEffects[i] != null && SurfaceEffects[i].SurfaceType == tile.TileType)
            {
                return SurfaceEffects[i];
            }
        }
        return null;
    }
}
