/*
 * Collectible that, when a collider carrying a GolfBall enters its trigger, reports its Id to the
 * first controller with the same SecretType and then destroys itself.
 */
using UnityEngine;

public class SecretObject : MonoBehaviour
{
	public enum EType
	{
		Halloween2017
	}

	public EType SecretType;
	public int Id;

	public ParticleGroup DestroyFx;
	public MeshFilter MeshFilter;

	public void OnTriggerEnter( Collider other )
	{
		if( other.GetComponent<GolfBall>() != null )
		{
			SecretObjectController[] controllers = FindObjectsOfType<SecretObjectController>();
			for( int i=0; i<controllers.Length; ++i )
			{
				if( controllers[i].SecretType == SecretType )
				{
					controllers[i].MarkAsFound( Id );
					break;
				}
			}

			if( DestroyFx != null )
			{
				// Unparented first so the effect outlives this object's Destroy.
				DestroyFx.transform.parent = null;
				DestroyFx.StartParticles();
			}

			Destroy( gameObject );
		}
	}
}
