/*
 * When a GolfBall enters the trigger, the object is destroyed; any DestroyFx is first unparented
 * and started, so the effect outlives the object.
 */
using UnityEngine;

public class SmashObject : MonoBehaviour
{
    public ParticleGroup DestroyFx;
    public MeshFilter MeshFilter;

    public void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<GolfBall>() != null)
        {
            if (DestroyFx != null)
            {
                DestroyFx.transform.parent = null;
                DestroyFx.StartParticles();
            }
            Destroy(gameObject);
        }
    }
}
