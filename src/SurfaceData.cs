using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// How the ball and the shot behave on one kind of surface (TerrainTile.SurfaceData).
/// </summary>
public class SurfaceData : ScriptableObject
{
	/// <summary>
	/// Friction of the surface's colliders.
	/// </summary>
	public PhysicMaterial Material;
	/// <summary>
	/// A putting surface: the ball rolls along it and rain uses its putting scalars.
	/// </summary>
	public bool StickToSurface;
	/// <summary>
	/// Above zero the ball bounces, scaled by this.
	/// </summary>
	public float Bounciness;
	/// <summary>
	/// Part of the reflected vertical speed that is lost.
	/// </summary>
	public float BounceAngleLoss;
	public float RollExtraFriction;
	/// <summary>
	/// When the ball touches several blocks, it rests on the one with the highest priority.
	/// </summary>
	public int RestPriority;

	public bool AllowsRiskyShot = true;
	public float StrengthMultiplier = 1f;
	public float InaccuracyMultiplier = 1f;
	public float RiskyShotInaccuracyMultiplier = 6f;
	public float RiskyShotStrengthMultiplier = 1f;
	public float PredictionArcRatio = 1f;
	public float PitchMultiplier = 1f;

	/// <summary>
	/// Sound groups; empty means none.
	/// </summary>
	[SoundGroup]
	public string ImpactSound;
	[SoundGroup]
	public string ShootSound;
	[SoundGroup]
	public string HitBallSoundOverride;
	[SoundGroup]
	public string HitBallStrongSoundOverride;
	[SoundGroup]
	public string HitBallWeakSoundOverride;
}
