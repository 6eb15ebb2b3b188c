using UnityEngine;

public class MovingBlock : MonoBehaviour {
	public Terrain TerrainParent; // Allows you to drag and drop the terrain object into the object.

	void Start () {
		if (TerrainParent != null){
			// Parenting makes the block move with the terrain; without a terrain it stays
			// unparented.
			transform.parent = TerrainParent.transform;
		}
	}
}
