/*
 * Merges islands of terrain blocks through parent links. ReparentIslands joins the roots of two
 * islands. JoinIsland, run once per island after all merging, adds each root to the final list and
 * pours every non-root island's blocks into its root. Chains are walked to the root on each call
 * without shortening.
 */
using UnityEngine;
using System.Collections.Generic;

public class TerrainIsland {

    public TerrainIsland ParentIsland;
    public List<TerrainBlock> InnerBlocks = new List<TerrainBlock>();
    public List<TerrainBlock> BoundaryBlocks = new List<TerrainBlock>();

    public void JoinIsland(List<TerrainIsland> finalIslands)
    {
        if (ParentIsland == null)
        {
            finalIslands.Add(this);
        }
        else
        {
            TerrainIsland parent = ParentIsland;
            while (parent.ParentIsland != null)
            {
                parent = parent.ParentIsland;
            }
            // A root keeps its own lists and receives its members' blocks, so running JoinIsland
            // once per island gathers every block under its root.
            parent.InnerBlocks.AddRange(InnerBlocks);
            parent.BoundaryBlocks.AddRange(BoundaryBlocks);
        }
    }

    public void ReparentIslands(TerrainIsland otherIsland)
    {
        if (this != otherIsland)
        {
            TerrainIsland otherParentIsland = otherIsland;
            TerrainIsland thisParentIsland = this;
            while (otherParentIsland.ParentIsland != null)
            {
                otherParentIsland = otherParentIsland.ParentIsland;
            }
            while (thisParentIsland.ParentIsland != null)
            {
                thisParentIsland = thisParentIsland.ParentIsland;
            }

            if (thisParentIsland != otherParentIsland)
            {
                // Linking only roots keeps the links acyclic, so root walks always end, and
                // joining two islands that already share a root changes nothing.
                thisParentIsland.ParentIsland = otherParentIsland;
            }
        }
    }
}
