using UnityEngine;

/// <summary>
/// A group of particle systems played together, such as the burst left by a smashed object.
/// </summary>
public class ParticleGroup : MonoBehaviour
{
    /// <summary>
    /// Activates the group if needed and plays every particle system on it and its children.
    /// </summary>
    public void StartParticles()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < systems.Length; ++i)
        {
            systems[i].Play();
        }
    }
}
