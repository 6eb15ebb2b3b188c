/*
 * A scene wind source reached through a static instance. Awake sets WindInstance and a fixed force
 * along the object's forward axis, scaled by Strength. Update emits single wind particles at a
 * fixed rate at random points over the terrain's bounds. GetWindStrength returns that force with
 * optional Perlin gusting, and GetResolvedWind scales a force by the time step and by height.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class WindObject : MonoBehaviour {

    private static WindObject _windInstance;
    public static WindObject WindInstance {
        get {
            return _windInstance;
        }
    }

    public float Strength = 7f;
    public float TurbulenceScalar = 0.3f;
    public float TurbulenceFrequency = 0.8f;

    public float MaxHeight = 3f;
    public float MinHeight = 0f;

    [System.NonSerialized]
    private Vector3 _force;

    public ParticleSystem WindParticles;

    public float ParticleEmitFrequency = 3f;
    public float ParticleHeightMin = 5f;
    public float ParticleHeightMax = 9f;
    private float _nextEmitTime;

    private Terrain _terrain;

    void Awake() {
        _windInstance = this;
        // The force is computed once, so later changes to the rotation or to Strength do not
        // change it.
        _force = transform.forward * Strength;
        _terrain = FindObjectOfType<Terrain>();
    }

    void OnDestroy() {
        // The instance is cleared only if this is still the registered one, so a newer instance is
        // not unset.
        if (_windInstance == this) {
            _windInstance = null;
        }
    }

	// Update is called once per frame
	void Update () {

        if (Time.time > _nextEmitTime) {
            ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
            Rect terrainBounds = _terrain.GetBounds();
            // The rect's y range is used for world Z.
            emitParams.position = new Vector3(Random.Range(terrainBounds.min.x, terrainBounds.max.x), Random.Range(ParticleHeightMin, ParticleHeightMax), Random.Range(terrainBounds.min.y, terrainBounds.max.y));
            // Shifted back along forward by Strength, so particles start upwind of their sampled
            // point.
            emitParams.position -= transform.forward * Strength;

            emitParams.velocity = transform.forward * WindParticles.main.startSpeed.constant * Strength;

            WindParticles.Emit(emitParams, 1);

            // A frequency of 3 gives one particle every 0.333 s.
            _nextEmitTime = Time.time + (1f / ParticleEmitFrequency);
        }
	
	}

    public Vector3 GetWindStrength(bool addNoise) {
        // The multiplier runs from 1 to 1 + TurbulenceScalar, so with 0.3 the force swings between
        // 1x and 1.3x. The noise is sampled at a fixed x with time along y.
        return _force * (addNoise ? Mathf.Lerp(1f, 1f + TurbulenceScalar, Mathf.PerlinNoise(12413f, Time.time * TurbulenceFrequency)) : 1f);
    }

    public Vector3 GetResolvedWind(Vector3 windForce, float height, float deltaTime) {
        // InverseLerp clamps the height to 0..1, so heights at or below MinHeight give zero wind.
        // With 0 and 3, a height of 1.5 gives 0.5 before smoothing.
        float heightScale = Mathf.InverseLerp(MinHeight, MaxHeight, height);
        return windForce * deltaTime * MathHelper.SmoothLerp(0f, 1f, heightScale);
    }

    void OnDrawGizmos() {
        DebugExtension.DrawArrow(transform.position, transform.forward * Strength, Color.red);
    }
}
