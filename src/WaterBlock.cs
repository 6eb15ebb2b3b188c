/*
 * Tags a water block prefab with an id and its replacement.
 */
using UnityEngine;

public class WaterBlock : MonoBehaviour 
{
	[Tooltip("Change this so it's unique for every block prefab. Leave untouched for the instances.")]
	public int UID;
	public WaterBlockReplacement Replacement;
}
