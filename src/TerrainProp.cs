using UnityEngine;

public class TerrainProp : MonoBehaviour 
{
	public TerrainBlock Block;
	public ParticleSystem ImpactFx;
	public ParticleSystem BounceFx;
	public bool RepositionBounceFx;
	public MeshFilter MainMesh;
	public float PassTroughEnergyLossScalar = 1.0f;

	public void PlayImpact(Vector3 pos, Vector3 velocity)
	{
		// Props without impact effects leave this unset and skip playback.
		if(ImpactFx != null)
		{
			// Set position and rotation to the same as the origional ball collision
			ImpactFx.transform.forward = velocity.normalized;
			ImpactFx.transform.position = pos;
			ImpactFx.Play();
		}
	}
	public void PlayBounce(Vector3 pos, Vector3 velocity)
	{
		if(BounceFx != null)
		{
			// Off leaves the bounce effect where it was placed in the prefab.
			if(RepositionBounceFx)
			{
				// Set position and rotation to the same as the origional ball collision
				BounceFx.transform.forward = velocity.normalized;
				BounceFx.transform.position = pos;
			}
			
			BounceFx.Play();
		}
	}
}
