/*
 * Simulates a golf ball's flight, bounces, rolling and resting on a tiled terrain, on top of a
 * Unity Rigidbody. Each Update runs one of three modes. In hole mode, after a hole trigger sets
 * _hole, the ball slides into the cup. In roll mode, after OnCollisionStay finds it stuck to a
 * surface, the ball is kinematic and driven by _puttingVelocity. Otherwise it runs free physics
 * with extra surface friction, spin and wind. Collision and trigger callbacks pick the mode,
 * deflect off trees, apply bounce data and route water, out-of-bounds and hole events, while Rest
 * settles the ball and decides what surface it landed on. In online games Launch records each shot
 * into the static LastShot, samples are appended every TIME_PER_UPDATE seconds, and a replaying
 * ball instead steps through those samples and finishes with the recorded event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExtensionMethods;
using Hashtable = System.Collections.Hashtable;
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Script which handles the ball path, roll, etc.
/// </summary>
public class GolfBall : MonoBehaviour
{
	public delegate void OnLaunchedDelegate();
    public delegate void OnOutOfBoundsDelegate();

    /// <summary>
    /// Invoked with no arguments at the end of every Launch; static, so it is shared by every ball
    /// in the scene.
    /// </summary>
    public static OnLaunchedDelegate OnLaunched = null;
    /// <summary>
    /// Invoked by DoOutOfBounds after the ball is flagged out of bounds (and asleep, when asked
    /// for), half a second before it is returned to the launch position.
    /// </summary>
    public static OnOutOfBoundsDelegate OnOutOfBounds = null;

    /// <summary>
    /// Shot record shared across the scene: Launch replaces it for a live online match shot,
    /// SetReplayShotData swaps in a record for playback, and RetakeLastShot relaunches from its
    /// stored position and velocity.
    /// </summary>
    public static MatchData.ShotData LastShot = new MatchData.ShotData();

	/// <summary>
	/// Seconds between recorded samples; sample i belongs to time _launchTime + i * 0.4, both when
	/// recording in UpdateShotTimeData and when replaying in SyncShotTimeData.
	/// </summary>
	const float TIME_PER_UPDATE = 0.4f;
	public float MinStrength = 2f;
	public float MaxStrength = 15f;
    public float MaxPuttStrength = 5f;
    public float MinShootPitch = 31f;
	public float MaxShootPitch = 30f;

    [SoundGroup]
    public string HitBallSound;

    [SoundGroup]
    public string HitBallStrongSound;

    [SoundGroup]
    public string HitBallWeakSound;

    [SoundGroup]
    public string PuttSound;

    [SoundGroup]
    public string PuttWeakSound;

    [SoundGroup]
    public string BallRollSound;

    [SoundGroup]
    public string EnterHoleSound = "EnterHole";

    [SoundGroup]
    public string EnterHoleFastSound = "SFX_Ball_Enter_Hole_Fast";

    /// <summary>
    /// Speed of the previous frame above which StartEnteringHole plays the fast hole-entry sound
    /// instead of the normal one.
    /// </summary>
    public float EnterHoldFastSpeed = 7f;

    [SoundGroup]
    public string TreePassSound;

    [SoundGroup]
    public string BounceSound;

    /// <summary>
    /// In OnCollisionStay, total speed below this, or vertical speed below this on a StickToSurface
    /// tile, switches the ball into roll mode.
    /// </summary>
    public float MinBounceSpeed = 2f;
    public float StickyDrag = 0.3f;

    public GameObject NonHighlightedBall;
    public Transform FakeShadow;

    public Rigidbody RigidBody { get { return _rigid; } }
    public bool DoneFirstBounce { get { return _doneFirstBounce; } }
    TerrainBlock _currentBlock;
	public TerrainBlock CurrentBlock { get { return _currentBlock; } } 

    private GolfHole _hole;
    public bool GotHole { get { return _gotHole; } }

    /// <summary>
    /// Velocity of roll mode. Update moves the ball by it each frame, and it is zero whenever the
    /// ball is in free physics or at rest.
    /// </summary>
    Vector3 _puttingVelocity;
    /// <summary>
    /// Rigidbody velocity saved at the end of the previous Update; collision callbacks use it as
    /// the incoming velocity for bounce direction and bounce volume.
    /// </summary>
    Vector3 _velocity;
    /// <summary>
    /// Falling speed while dropping into the cup; seeded from the rigidbody's vertical speed in
    /// StartEnteringHole and increased every frame in Update.
    /// </summary>
    float _yVel;
    /// <summary>
    /// Horizontal speed at hole entry; Update slides the ball toward the hole center at this speed,
    /// but never slower than 1 unit per second.
    /// </summary>
    float _lastVelocity = 1f;

    float _launchTime;
    Vector3 _launchPos;

    Rigidbody _rigid;
    SphereCollider _collider;

	bool _inWater;
	bool _outOfBounds;

    bool _doneFirstBounce;

    [Range(0, 1)]
	public float PassThroughEnergyLoss;

	public Renderer Renderer;
    public SphereCollider Collider;
    /// <summary>
    /// True while the ball is in roll mode. OnCollisionStay and Launch set it; Update clears and
    /// re-evaluates it each frame and returns the ball to free physics when it ends false.
    /// </summary>
    bool _wasStuckLastFrame;
	/// <summary>
	/// Set by collision callbacks and cleared at the end of each Update, so it only reflects
	/// contacts since the last frame; wind is skipped while it is set.
	/// </summary>
	bool _movingOnGround;
	float _normalDrag;

	/// <summary>
	/// Seconds the rolling ball has spent below RestSpeed or stopped by friction; once past
	/// MinTimeToRest on a gentle enough floor the ball rests.
	/// </summary>
	float _timeAtRestSpeed;

    /// <summary>
    /// Last transform touched; Rest falls back to it when a rolling ball falls asleep without a
    /// fresh floor hit.
    /// </summary>
    Transform _lastCollision;
    /// <summary>
    /// Tile the current shot started from; restored when the ball is sent back to its launch
    /// position.
    /// </summary>
    TerrainBlock _lastBlock;

    /// <summary>
    /// True from Reset until the next Launch; while set, ResetBallToLaunchPos does nothing and
    /// FallIntoWater stops sinking at once.
    /// </summary>
    bool _atTee = true;
    /// <summary>
    /// False only between Launch and the first rest, hole, water or out-of-bounds event. Samples
    /// are recorded only while it is false, and Rest uses its change from false to true to report
    /// the landing surface once per shot.
    /// </summary>
    bool _atRest = true;

    Vector3 _dirToHole;
    bool _gotHole;

    public float RestSpeed = 0.5f;
    public float MinTimeToRest = 0.5f;

    /// <summary>
    /// Set by MovePosition so a running FallIntoWater stops sinking and does not send the ball back
    /// to the launch position.
    /// </summary>
    bool _forceRest;

    [System.NonSerialized] public Transform Transform;

    SoundGroupVariation _ballRollSound;

    public Material NightTimeMaterial;

    /// <summary>
    /// Index of the last replay sample applied; -1 before the first one, and every Launch sets it
    /// back to -1.
    /// </summary>
    int _lastSyncedShotDataIndex = -1;

    public bool IsResting()
    {
        // Resting needs the rigidbody asleep and a roll speed below about 0.316, since the squared
        // length must be under 0.1.
        return RigidBody.IsSleeping() && _puttingVelocity.sqrMagnitude < 0.1f;
    }

	void Awake()
	{
		// Cached once here; all later position reads and writes in this class go through this
		// field.
		Transform = transform;
		// Every new terrain drops the ball back onto the floor through Reset; OnDestroy removes
		// the handler so the static event holds no destroyed ball.
		Terrain.OnTerrainCreated += OnTerrainCreated;
	}

	void OnDestroy()
	{
		Terrain.OnTerrainCreated -= OnTerrainCreated;
	}

	void OnTerrainCreated(Terrain terrain)
	{
		Reset();
	}

	void Start()
	{
		_rigid = GetComponent<Rigidbody>();
		_collider = GetComponent<SphereCollider>();
		// Unparented, the shadow no longer inherits the ball's rolling rotation; UpdateFakeShadow
		// places it one unit above the ball by hand.
		FakeShadow.parent = null;
		if (!QualitySettingData.GetQualityInfo().EnableBallShadow)
		{
			FakeShadow.gameObject.SetActive(false);
		}
		Reset();

        if (GameScene.CurrentCourse != null && GameScene.CurrentCourse.IsNightTime)
        {
            // Instantiate gives this renderer its own copy of the night material rather than the
            // shared asset.
            Renderer.sharedMaterial = Instantiate(NightTimeMaterial);
        }
    }

    bool _isReplay;

    public ParticleSystem WaterShootFX;
    ParticleSystem _waterShootFX;

    void Update()
	{ 
		// Hole mode: the ball is animated by hand toward the cup instead of by the physics
		// branches below.
		if (_hole != null)
		{
			if (!_gotHole)
			{
				Vector3 pos = Transform.position;
				Vector3 holePos = _hole.transform.position;
				float dist = pos.DistanceXZ(holePos);
				// Farther than 0.1 horizontally, the ball slides toward the hole. Example: with
				// _lastVelocity 3 and a 0.02 s frame it moves at most 0.06 units this frame.
				if (dist > 0.1f)
				{
                    pos = Vector3.MoveTowards(pos, holePos, Mathf.Max(_lastVelocity, 1f) * Time.deltaTime);
                }
                else
                {
                    pos.x = holePos.x;
                    pos.z = holePos.z;

                    // Within 0.1, the ball snaps onto the center and falls to 0.3 below the hole's
                    // origin, faster each frame as _yVel grows.
                    float ballFinalHeight = holePos.y - 0.3f;
					pos.y = Mathf.MoveTowards(pos.y, ballFinalHeight, _yVel * Time.deltaTime);
					// Subtracting the y part of gravity increases _yVel when gravity points down,
					// so the drop accelerates.
					_yVel -= Physics.gravity.y * Time.deltaTime;

					// Reaching the bottom marks the hole as won; the win events fire only outside
					// replays, and OnHoleWon receives null as its second argument.
					if (pos.y <= ballFinalHeight)
					{
						_gotHole = true;
                        if (!GameScene.WatchingReplay)
                        {
                            if (GameScene.OnHoleWon != null)
                            {
                                GameScene.OnHoleWon(_hole, null);
                            }

                            if (GameScene.OnHolePostWon != null)
                            {
                                GameScene.OnHolePostWon(_hole);
                            }
                        }
					}
				}
           
                // The real displacement is turned into a speed so the visible spin matches how far
                // the ball moved; with a zero deltaTime the raw displacement is kept.
                Vector3 slideVelocity = pos - Transform.position;
				if (Time.deltaTime > 0f)
				{
					slideVelocity /= Time.deltaTime;
				}
				float speed = slideVelocity.magnitude;
				// The spin axis is horizontal and perpendicular to the direction to the hole
				// recorded at entry, so the ball appears to roll toward the cup.
				Vector3 dir = -Vector3.Cross(_dirToHole.normalized, Vector3.up);
				Transform.RotateAround(pos, dir, speed * 200f * Time.deltaTime);

                Transform.position = pos;
			}
		}
		else if (_wasStuckLastFrame)
		{//Rigidbody seems to freak out when on a mesh that is close together
			// Roll mode. The flag is cleared here and set again only when a floor tile with
			// surface data is found below, so losing the floor ends roll mode this frame.
			bool atRest = false;
			_wasStuckLastFrame = false;
			// When the body is asleep and the roll velocity is zero, nothing moves and the code
			// after this block decides whether to rest.
			if (!_rigid.IsSleeping() || _puttingVelocity.sqrMagnitude > Mathf.Epsilon)
			{
				if (_puttingVelocity.magnitudeXZ() < RestSpeed)
				{
					_timeAtRestSpeed += Time.deltaTime;
				}
                else
                {
					_timeAtRestSpeed = 0;
				}

				int mask = MiscHelper.GetLayerMask("Floor");
                RaycastHit hit;
				// Floor probe starting one unit above the ball's center and reaching one unit
				// below it.
				if (Physics.Raycast(Transform.position + Vector3.up, Vector3.down, out hit, 2f, mask))
				{
					Vector3 moveVel = _puttingVelocity * Time.deltaTime;
					Vector3 newPos = Transform.position + moveVel;

					mask = MiscHelper.GetLayerMask("Tree") | MiscHelper.GetLayerMask("Default");
					RaycastHit wallHit;
					// Trees and Default-layer geometry are checked along this frame's step from
					// 0.1 above the center. A hit reflects the roll velocity about the wall
					// normal, which takes effect from the next frame because newPos was already
					// computed.
					if (Physics.Raycast(Transform.position + new Vector3(0f, 0.1f, 0f), _puttingVelocity.normalized, out wallHit, moveVel.magnitude, mask))
					{
						_puttingVelocity = MathHelper.Vector3Deflect(_puttingVelocity, wallHit.normal);
					}

					// The height is snapped to the floor hit plus the scaled radius, so the ball
					// rides the surface instead of falling through or floating.
					newPos.y = hit.point.y + (Collider.radius * Transform.localScale.y);
					var prevPos = Transform.position;
					_rigid.MovePosition(newPos);
					Transform.position = newPos;
					Vector3 posDiff = newPos - prevPos;
					float mag = posDiff.magnitude;
					posDiff.Normalize();
					Vector3 dir = -Vector3.Cross(posDiff, Vector3.up);
					// Rolling spin of 200 degrees per unit moved, about the horizontal axis
					// perpendicular to the motion.
					Transform.RotateAround(Transform.position, dir, mag * 200f);

					_lastCollision = hit.transform;

					var block = hit.transform.GetComponentInParent<TerrainBlock>();
					if (block != null)
					{
						Terrain terrain = block.GetComponentInParent<Terrain>();
						if (terrain != null)
						{
							var surfaceData = terrain.TerrainConfig.GetSurfaceDataFromIndex(block.TileIndex);
							if (surfaceData != null)
							{
                                _wasStuckLastFrame = true;
                                // On the first roll frame the body is still dynamic, so its
                                // physics velocity becomes the roll velocity.
                                if (!RigidBody.isKinematic)
                                {
                                    _puttingVelocity = RigidBody.velocity;
                                }
                                
                                if (surfaceData.Material != null)
								{
                                    // Friction is the mean of the tile material and the ball
                                    // material. Rain scales it, by the putting factor on
                                    // StickToSurface tiles, and caps it at 1.
                                    float friction = 0.5f * (surfaceData.Material.dynamicFriction + Collider.material.dynamicFriction);
                                    if (RainObject.RainInstance != null)
                                    {
                                        friction = Mathf.Min(1f, friction * (surfaceData.StickToSurface ? RainObject.RainInstance.PuttingFrictionScalar : RainObject.RainInstance.FrictionScalar));
                                    }

                                    float rollSpeed = _puttingVelocity.magnitude;
                                    // Speed loses friction cubed times 25 times deltaTime of
                                    // itself. Example: friction 0.4 gives 0.064 * 25 = 1.6 per
                                    // second, so at 60 fps a speed of 5 drops to about 4.87. If a
                                    // long frame pushes the factor past 1, speed clamps to 0 and
                                    // counts as rest time.
                                    rollSpeed -= friction * friction * friction * 25f * Time.deltaTime * rollSpeed;
                                    rollSpeed = Mathf.Max(0f, rollSpeed);
                                    _puttingVelocity = _puttingVelocity.normalized * rollSpeed;
                                    if (rollSpeed == 0f)
                                    {
                                        _timeAtRestSpeed += Time.deltaTime;
                                    }
                                }

                                RigidBody.isKinematic = true;
								RigidBody.velocity = _puttingVelocity;
							}
						}
					}

					// On any floor that is not flat, rotating the look direction of the normal by
					// 90 degrees about x gives a downhill direction in the slope's plane. Its
					// horizontal part is scaled by minus its own y, which grows with steepness.
					if (hit.normal.y < 1f)
					{
						var rot = Quaternion.LookRotation(hit.normal);
						rot *= Quaternion.Euler(90, 0f, 0f);
						Vector3 downhill = rot * Vector3.forward;
						downhill.x = -downhill.x * downhill.y;
						downhill.z = -downhill.z * downhill.y;

						// The slope push ramps from 0 on flat ground to full strength once the
						// normal's y drops to 0.75 (about 41 degrees), eased out circularly.
						float lerp = iTween.FloatInterp(0f, 1f, Mathf.Min(1f, (1f - hit.normal.y) * 4), iTween.EaseType.easeOutCirc);
						_puttingVelocity -= Physics.gravity.y * downhill * Time.deltaTime * lerp;
					}

					// After enough slow time the ball rests, but only on floors whose normal y
					// exceeds 0.5, i.e. slopes under 60 degrees; on steeper floors it keeps
					// rolling.
					if (_timeAtRestSpeed > MinTimeToRest)
					{
						if (hit.normal.y > 0.5f)
						{
                            atRest = true;
							Rest(hit.transform);
						}
					}
				} 
			}

			// The roll sound loops while in roll mode; a new play starts only after the previous
			// variation has finished, and it is stopped once roll mode ends.
			if (!string.IsNullOrEmpty(BallRollSound))
			{
				if (_wasStuckLastFrame)
				{
					if (_ballRollSound == null || !_ballRollSound.IsPlaying)
					{
						var result = MasterAudio.PlaySound(BallRollSound);
						_ballRollSound = result.ActingVariation;
					}
				}
				else if (_ballRollSound != null && _ballRollSound.IsPlaying)
				{
					_ballRollSound.Stop(false);
				}
			}

			// Roll mode ended this frame without resting. A sleeping ball settles at the last
			// contact; otherwise the body turns dynamic again and carries the roll velocity into
			// physics.
			if (!_wasStuckLastFrame && !atRest)
			{
				if (IsResting())
				{
					Rest(_lastCollision);
				}
				else
				{
					_rigid.isKinematic = false;
					_rigid.WakeUp();
					_rigid.velocity = _puttingVelocity;
					_puttingVelocity = Vector3.zero;
				}
			}
		}
		else
		{
            // Free-physics mode. While falling or level and within 0.15 below the center (ray from
            // 1 above, 1.15 long), tiles with RollExtraFriction glue the ball to the floor and
            // drain its speed.
            int mask = MiscHelper.GetLayerMask("Floor");
            RaycastHit hit;
            if (_rigid.velocity.y <= 0f && Physics.Raycast(Transform.position + Vector3.up, Vector3.down, out hit, 1.15f, mask))
			{
				var block = hit.transform.GetComponentInParent<TerrainBlock>();
				if (block != null)
				{
					Terrain terrain = block.GetComponentInParent<Terrain>();
					if (terrain != null)
					{
						var surfaceData = terrain.TerrainConfig.GetSurfaceDataFromIndex(block.TileIndex);
						if (surfaceData != null && surfaceData.RollExtraFriction > 0f)
						{
							Vector3 pos = Transform.position;
							pos.y = hit.point.y + (Collider.radius * Transform.localScale.y);
							_rigid.MovePosition(pos);
							Transform.position = pos;

                            float mag = _rigid.velocity.magnitude;
                            float extraFriction = surfaceData.RollExtraFriction;
                            if (RainObject.RainInstance != null)
                            {
                                extraFriction = Mathf.Min(1f, extraFriction * (surfaceData.StickToSurface ? RainObject.RainInstance.PuttingFrictionScalar : RainObject.RainInstance.FrictionScalar));
                            }

                            // Example: extra friction 0.5 and a 0.02 s frame scale speed by 0.99;
                            // once speed is at or below RestSpeed the ball rests on that floor.
                            mag = Mathf.Min(mag, mag * (1f - extraFriction * Time.deltaTime));
							_rigid.velocity = _rigid.velocity.normalized * mag;
                            if (mag <= RestSpeed)
                            {
                                Rest(hit.transform);
                            }
						}
					}
				}
			}
			else if (_rigid.velocity.magnitudeXZ() > Mathf.Epsilon)
			{
				Vector3 dir = _rigid.velocity;
				dir.y = 0f;
				float mag = dir.magnitude;
				dir.Normalize();
				Vector3 spinAxis = -Vector3.Cross(dir, Vector3.up);
				Transform.RotateAround(Transform.position, spinAxis, mag * 100f * Time.deltaTime);
			}

            // Outside roll mode, the rest timer and roll velocity are cleared every frame.
            _timeAtRestSpeed = 0f;
            _puttingVelocity = Vector3.zero;

			// Wind pushes only with no contact since the last frame and while not resting. Height
			// above the launch point, never below 0, is passed to the wind resolver.
			if (!_movingOnGround && !IsResting())
			{
				WindObject wind = WindObject.WindInstance;
				if (wind != null)
				{
					Vector3 windStrength = wind.GetWindStrength(true);
					float height = Mathf.Max(0f, Transform.position.y - _launchPos.y);
					windStrength = wind.GetResolvedWind(windStrength, height, Time.deltaTime);
					_rigid.velocity += windStrength;
				}
			}
		}

        if (!IsResting())
        {
            UpdateFakeShadow();
        }

        // Samples are recorded or replayed every frame, whatever mode the ball is in.
        UpdateShotTimeData();

        // Cleared here; OnCollisionEnter or OnCollisionStay sets it again before the next Update
        // when contact continues.
        _movingOnGround = false;
		_velocity = _rigid.velocity;
	}

	void UpdateFakeShadow()
	{
		FakeShadow.position = Transform.position + new Vector3(0f, 1f, 0f);
	}

	/// <summary>
	/// Bounces the ball off a trunk when it is less than 0.7 above the tree's origin and within 0.3
	/// of it horizontally. Returns true only when the ball moves toward the trunk. The velocity is
	/// then deflected about the horizontal tree-to-ball direction at unchanged speed, and a bounce
	/// sound plays louder with speed, full at 10.
	/// </summary>
	bool DeflectOffTree(Transform tree)
	{
		Vector3 treePos = tree.position;
		if (Transform.position.y - treePos.y < 0.7f && treePos.SquareDistanceXZ(Transform.position) < MathHelper.Square(0.3f))
		{
			Vector3 treeToBall = Transform.position - treePos;
			treeToBall.y = 0f;
			treeToBall = Vector3.Normalize(treeToBall);

			Vector3 vel = _rigid.velocity;
			if (Vector3.Dot(treeToBall, vel) < 0f)
			{
				float mag = vel.magnitude;
				_rigid.velocity = MathHelper.Vector3Deflect(vel, treeToBall);
				_rigid.velocity = _rigid.velocity.normalized * mag;

                MasterAudio.PlaySound(BounceSound, MathHelper.InverseLerp(0f, 10f, _rigid.velocity.magnitude));
                return true;
			}

			// Close to the trunk but moving away: no deflection, only the prop's bounce effect.
			TerrainProp prop = tree.gameObject.GetComponent<TerrainProp>();
			if (prop != null)
			{
				prop.PlayBounce(Transform.position, _rigid.velocity);
			}
		}

		return false;
	}

	/// <summary>
	/// A tree the ball cannot deflect off is passed through at a loss of PassThroughEnergyLoss of
	/// its velocity, scaled by the prop's own factor. Example: loss 0.3 and scalar 0.5 keep 85% of
	/// the velocity.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
        int layer = other.gameObject.layer;
        if (layer == LayerMask.NameToLayer("Tree") && _rigid.velocity.magnitudeXZ() > 0f)
        {
            if (!DeflectOffTree(other.transform))
            {
                TerrainProp prop = other.gameObject.GetComponent<TerrainProp>();
                float energyLoss = PassThroughEnergyLoss;
                if (prop != null)
                {
                    prop.PlayImpact(Transform.position, _rigid.velocity);
                    energyLoss *= prop.PassTroughEnergyLossScalar;
                }

                _rigid.velocity = _rigid.velocity * (1f - energyLoss);
                GA.ClippedTree();
                MasterAudio.PlaySoundAndForget(TreePassSound);
            }
        }
        else if (layer == LayerMask.NameToLayer("OutOfBounds"))
        {
            // An out-of-bounds volume is recorded and handled at once, without waiting for the
            // ball to sleep; a replaying ball ignores it and gets its outcome from the recorded
            // event instead.
            if (!_isReplay)
            {
                GameScene.Instance.GameData.OOB(false, false);
                AddShotTimeData();
                StartCoroutine(DoOutOfBounds(false));
            }
        }
        else if (!_isReplay)
        {
            // Any other trigger is tried as a hole; triggers without a GolfHole give null and
            // StartEnteringHole ignores them.
            GolfHole hole = other.gameObject.GetComponent<GolfHole>();
            StartEnteringHole(hole);
        }
    }

    /// <summary>
    /// Commits the ball to a hole: the plain ball replaces the highlighted renderer, the entry
    /// sound depends on last frame's speed, and the event is recorded. Only below 5 horizontal
    /// speed is the ball taken out of physics for Update to animate the drop; at 5 or more the
    /// rigidbody stays dynamic.
    /// </summary>
    void StartEnteringHole(GolfHole hole)
    {
        if (hole != null)
        {
            _hole = hole;
            NonHighlightedBall.SetActive(true);
            Renderer.enabled = false;

            MasterAudio.PlaySound(_velocity.magnitude > EnterHoldFastSpeed ? EnterHoleFastSound : EnterHoleSound);

            AddShotEvent();

            _atRest = true;

            _lastVelocity = _rigid.velocity.magnitudeXZ();
            if (_lastVelocity < 5f)
            {
                _dirToHole = hole.transform.position - Transform.position;
                _yVel = Mathf.Abs(_rigid.velocity.y);
                _collider.enabled = false;
                _rigid.Sleep();
                _rigid.isKinematic = true;
                _rigid.useGravity = false;
            }
        }
    }

    /// <summary>
    /// Tree triggers are rechecked every step while the ball is inside, so a ball that turns toward
    /// the trunk is still deflected.
    /// </summary>
    void OnTriggerStay(Collider other)
	{
		int layer = other.gameObject.layer;
		if (layer == LayerMask.NameToLayer("Tree") && _rigid.velocity.magnitudeXZ() > 0f)
		{
			DeflectOffTree(other.transform);
		}
	}

	/// <summary>
	/// Plays the landing particles and surface sound for a terrain tile, or otherwise the bounce
	/// effect of a prop found on the collider or its parent.
	/// </summary>
	void PlayImpactFX(Transform collider)
	{
		var block = collider.GetComponentInParent<TerrainBlock>();

		if (block != null)
		{
			Terrain terrain = block.GetComponentInParent<Terrain>();
			var particles = terrain.GetImpactFxForSurface(block.TileIndex);

			if (particles != null)
			{
				particles.transform.forward = Vector3.up;
				particles.transform.position = Transform.position;
				particles.Clear();
				particles.Play();
			}

			var data = terrain.TerrainConfig.GetSurfaceDataFromIndex(block.TileIndex);
			if (data != null && !string.IsNullOrEmpty(data.ImpactSound))
			{
				MasterAudio.PlaySoundAndForget(data.ImpactSound);
			}
		}
		else
		{
			TerrainProp prop = collider.GetComponent<TerrainProp>();
			if (prop == null && collider.parent != null)
			{
				prop = collider.parent.GetComponent<TerrainProp>();
			}

			if (prop != null)
			{
				prop.PlayBounce(Transform.position, _rigid.velocity);
			}
		}
	}

	/// <summary>
	/// Water hazard: reports it, takes the ball out of physics and sinks it 1 unit per second for
	/// up to 1 unit, then returns it to the launch position. MovePosition sets _forceRest, which
	/// ends the sinking early and skips that reset.
	/// </summary>
	IEnumerator FallIntoWater()
	{
        GameScene.Instance.GameData.OOB(true, false);

        _inWater = true;

        AddShotEvent();

        _rigid.Sleep();
		_rigid.isKinematic = true;
		_rigid.useGravity = false;
		_collider.enabled = false;
        _atRest = true;

        Vector3 startPos = transform.position;
		Vector3 pos = startPos;
		while (pos.y > startPos.y - 1f && (!_atTee && !_forceRest))
		{
			pos.y -= Time.deltaTime;
			Transform.position = pos;
			UpdateFakeShadow();
			yield return null;
		}

		if (!_forceRest)
		{
			ResetBallToLaunchPos();
		}
        else
        {
            _forceRest = false;
        }
    }

    /// <summary>
    /// Runs only when no hole is set. It flags the ball, waits for the rigidbody to sleep if asked,
    /// notifies OnOutOfBounds, waits 0.5 s of scaled time and resets to the launch position.
    /// </summary>
    IEnumerator DoOutOfBounds(bool checkSleeping = true)
    {
		if (_hole == null)
		{
            _outOfBounds = true; 
            _atRest = true;

            AddShotEvent();
            if (checkSleeping)
            {
                while (!_rigid.IsSleeping())
                {
                    yield return null;
                }
            }

            if (OnOutOfBounds != null)
            {
                OnOutOfBounds();
            }

            float startTime = Time.time;
            while (Time.time < startTime + 0.5f)
            {
                yield return null;
            }

            ResetBallToLaunchPos();
        }
    }

	/// <summary>
	/// Impact handling. Every contact while not in water or out of bounds plays surface effects.
	/// Water starts sinking, and bounce sounds and tile bounciness apply from 0.1 s after launch
	/// and outside roll mode.
	/// </summary>
	void OnCollisionEnter(Collision collisionInfo)
	{
		_lastCollision = collisionInfo.transform;
		_movingOnGround = true;
		if (!_outOfBounds && !_inWater)
		{
            PlayImpactFX(collisionInfo.transform);

            int layer = collisionInfo.collider.gameObject.layer;
			if (layer == LayerMask.NameToLayer("Water"))
			{
                // In a replay, water counts only when the recorded event is a water event.
                if (!_isReplay || LastShot.HitWater(Convert.ToInt32(LastShot.Event)))
                {
                    AddShotTimeData();
                    StartCoroutine(FallIntoWater());
                }
			}

			if (!_wasStuckLastFrame && Time.time > _launchTime + 0.1f)
			{
                // Bounce volume comes from downward speed, full at 10; any downward impact sets
                // DoneFirstBounce.
                if (_velocity.y < 0f)
                {
                    MasterAudio.PlaySound(BounceSound, MathHelper.InverseLerp(0f, 10f, -_velocity.y));
                    _doneFirstBounce = true;
                }

                // Only the first contact on a tile with positive Bounciness changes velocity. Last
                // frame's velocity is deflected about the floor normal, found by a 2 unit ray from
                // 0.3 above the contact or taken from the contact normal when the ray misses. It
                // is then scaled by bounciness (times the rain factor), with its vertical part
                // reduced by BounceAngleLoss.
                foreach (var contact in collisionInfo.contacts)
				{
					var block = contact.otherCollider.GetComponentInParent<TerrainBlock>();
					if (block != null)
					{
						Terrain terrain = block.GetComponentInParent<Terrain>();
						if (terrain != null)
						{
							var surfaceData = terrain.TerrainConfig.GetSurfaceDataFromIndex(block.TileIndex);
							if (surfaceData != null)
							{
								if (surfaceData.Bounciness > 0f) 
								{
                                    Vector3 from = contact.point;
                                    from.y += 0.3f;

                                    Vector3 direction = Vector3.down;
                                    Ray ray = new Ray(from, direction);
                                    RaycastHit rayHit;

                                    int mask = MiscHelper.GetLayerMask("Floor");
                                    float bounciness = surfaceData.Bounciness;
                                    if (RainObject.RainInstance != null)
                                    {
                                        bounciness *= RainObject.RainInstance.BounceScalar;
                                    }

                                    if (Physics.Raycast(ray, out rayHit, direction.magnitude * 2f, mask))
                                    {
                                        Vector3 velocity = MathHelper.Vector3Deflect(_velocity, rayHit.normal) * bounciness;
                                        velocity.y *= (1f - surfaceData.BounceAngleLoss);
                                        _rigid.velocity = velocity;
                                    }
                                    else
                                    {
                                        Vector3 velocity = MathHelper.Vector3Deflect(_velocity, contact.normal) * bounciness;
                                        velocity.y *= (1f - surfaceData.BounceAngleLoss);
                                        _rigid.velocity = velocity;
                                    }
									break;
								}
							}
						}
					}
                }
            }
		}
	}

	/// <summary>
	/// Runs every physics step while touching, ignoring the first 0.1 s after launch. Slow contact
	/// with a terrain tile hands the velocity to roll mode. Otherwise contact normals and material
	/// frictions are averaged over all contacts to damp the ball and let it rest on gentle slopes.
	/// </summary>
	void OnCollisionStay(Collision collisionInfo)
	{
        if (Time.time < _launchTime + 0.1f)
        {
            return;
        }

		_movingOnGround = true;
		float friction = 0f;
		Terrain terrain = null;
		_wasStuckLastFrame = false;

		Vector3 normal = Vector3.zero;
		foreach (var contact in collisionInfo.contacts)
		{
			normal += contact.normal;
			if (!_wasStuckLastFrame)
			{
				var block = contact.otherCollider.GetComponentInParent<TerrainBlock>();
				if (block != null)
				{
					if (terrain == null)
					{
						terrain = block.GetComponentInParent<Terrain>();
					}

					if (terrain != null)
					{
						// Slow overall, or slow vertically on a StickToSurface tile, means the
						// ball should roll rather than bounce; the first such contact decides.
						if (_rigid.velocity.magnitude < MinBounceSpeed)
						{
							_wasStuckLastFrame = true;
						}
						else if (Mathf.Abs(_rigid.velocity.y) < MinBounceSpeed)
						{
							var surfaceData = terrain.TerrainConfig.GetSurfaceDataFromIndex(block.TileIndex);
							if (surfaceData != null && surfaceData.StickToSurface)
							{
								_wasStuckLastFrame = true;
							}
						}
					}
				}
			}
			
			if (contact.otherCollider.sharedMaterial != null)
			{
				friction += contact.otherCollider.sharedMaterial.dynamicFriction;
			}
		}

		if (!_wasStuckLastFrame)
		{
			normal /= collisionInfo.contacts.Length;
			friction /= collisionInfo.contacts.Length;

			// Average friction above 0.5 is converted with GetFraction over the 0.5 to 1 range and
			// damps velocity by 1.4 times that times delta per step, from 0.2 s after launch on.
			if (friction > 0.5f)
			{
                friction = MathHelper.GetFraction(friction, 0.5f, 1);
                Vector3 vel = _rigid.velocity;
				if (Time.time - _launchTime > 0.2f)
				{
					vel *= 1f - (TimeHelper.GameTime.DeltaTime * 1.4f * friction);
				}
				_rigid.velocity = vel;

                // Resting needs speed below RestSpeed and an averaged normal y above 0.3, i.e.
                // slopes under about 72 degrees.
                if (vel.magnitude < RestSpeed && normal.y > 0.3f)
                {
                    Rest(collisionInfo.transform);
                }
            }
			else if (_rigid.velocity.magnitudeXZ() < RestSpeed && normal.y > 0.3f)
			{
				Rest(collisionInfo.transform);
			}
		}
		else if (_rigid.velocity.magnitude > 0f)
		{
			// In roll mode the physics velocity seeds the roll velocity that Update uses next
			// frame.
			_puttingVelocity = _rigid.velocity;
		}
	}

	/// <summary>
	/// Settles the ball and works out where it lies. A sphere cast 0.9 of the scaled radius wide,
	/// from 1 above and 3 units long, collects floor hits; among their tiles the highest
	/// RestPriority wins, later hits winning ties. Out of bounds is checked by collider layer, by
	/// tile type and by any TerrainRegion polygon under the collider's root.
	/// </summary>
	void Rest(Transform collider)
	{
		_currentBlock = collider != null ? collider.GetComponentInParent<TerrainBlock>() : null;

		if (!_outOfBounds && !_isReplay && collider != null)
        {
            int layer = collider.gameObject.layer;
            if (layer == LayerMask.NameToLayer("OutOfBounds"))
            {
                GameScene.Instance.GameData.OOB(false, false);
                AddShotTimeData();
                StartCoroutine(DoOutOfBounds(true));
            }
        }

        int mask = MiscHelper.GetLayerMask("Floor");
		Ray ray = new Ray(Transform.position + new Vector3(0f, 1f, 0f), Vector3.down);
		RaycastHit[] hits = Physics.SphereCastAll(ray, Collider.radius * Transform.localScale.x * 0.9f, 3f, mask);
        Terrain terrain = null;
        int maxPriority = -1;
        for (int i = 0; i < hits.Length; i++)
        {
            // With no collider given, as at the end of a replay, the first hit stands in for it.
            if (collider == null)
            {
                collider = hits[i].transform;
            }

            if (!_outOfBounds && !_isReplay)
            {
                if (hits[i].normal.y > 0.3f)
                {
                    int layer = collider.gameObject.layer;

                    if (layer == LayerMask.NameToLayer("OutOfBounds"))
                    {
                        GameScene.Instance.GameData.OOB(false, false);
                        AddShotTimeData();
                        StartCoroutine(DoOutOfBounds(true));
                    }
                }
            }

            var block = hits[i].collider.GetComponentInParent<TerrainBlock>();
            if (block != null)
            {
                if (terrain == null)
                {
                    terrain = block.GetComponentInParent<Terrain>();
                }
                
                if (terrain != null)
                {
                    var surfaceData = terrain.TerrainConfig.GetSurfaceDataFromIndex(block.TileIndex);
                    if (surfaceData != null && maxPriority <= surfaceData.RestPriority)
                    {
                        maxPriority = surfaceData.RestPriority;
                        _currentBlock = block;
                    }
                }
            }
        }

        if (!_rigid.IsSleeping())
        {
            // A last sample is recorded while the body is still awake, before Sleep below.
            AddShotTimeData();
        }

        // wasAtRest is false only on the call that ends a flight, which gates the one-time landing
        // report further down.
        bool wasAtRest = _atRest;
        _atRest = true;
        _rigid.Sleep();
		_wasStuckLastFrame = false;
		_puttingVelocity = Vector3.zero;

        bool isInOutOfBoundsTile = _currentBlock != null && _currentBlock.SurfaceType == TerrainTile.ETileType.OutOfBounds;
		if (isInOutOfBoundsTile && !_inWater && !_outOfBounds)
        {
            GameScene.Instance.GameData.OOB(false, true);
            if (!_isReplay)
            {
                AddShotTimeData();
                StartCoroutine(DoOutOfBounds(true));
            }
        }
        else
        {
            var regions = collider.root.GetComponentsInChildren<TerrainRegion>();
            for (int i = 0; i < regions.Length; i++)
            {
                if (regions[i].PointInPolygon(Transform.position))
                {
                    if (!_isReplay)
                    {
                        GameScene.Instance.GameData.OOB(false, true);
                        AddShotTimeData();
                        StartCoroutine(DoOutOfBounds(true));
                    }
                    break;
                }
            }

            if (_currentBlock != null && wasAtRest != _atRest)
            {
                GameScene.Instance.GameData.LandOnSurface(_currentBlock.SurfaceType);
                // Landing on CutGrass hides the flag; every other surface shows it.
                if (_currentBlock.SurfaceType == TerrainTile.ETileType.CutGrass)
                {
                    GameScene.Instance.SetFlagActive(false);
                }
                else
                {
                    GameScene.Instance.SetFlagActive(true);
                }
            }
        }
	}

	/// <summary>
	/// Relaunches the recorded shot. The tile with the recorded TileIndex becomes both current and
	/// launch tile, the ball is placed 0.015 above the recorded position, and Launch runs with the
	/// recorded velocity and flags. The ball's own replay state is passed, so Launch keeps it
	/// unchanged.
	/// </summary>
	public void RetakeLastShot()
    {
		TerrainBlock[] blocks = GameObject.FindObjectsOfType<TerrainBlock>();
		Terrain terrain = blocks.Length > 0 ? blocks[0].GetComponentInParent<Terrain>() : null;
		if (terrain != null)
		{
			int tileIndex = LastShot.TileIndex;
			for (int i = 0; i < blocks.Length; i++)
			{
				if (blocks[i].TileIndex == tileIndex)
				{
					OverrideCurrentBlock(blocks[i]);
					break;
				}
			}

		}

		MovePosition(LastShot.BallPos.ToVector3() + new Vector3(0f, 0.015f, 0f));
        Launch(LastShot.Velocity.ToVector3(), LastShot.ActualStrength(), LastShot.IsPutting(), LastShot.IsRisky(), _isReplay);
    }

    /// <summary>
    /// Online games only. A replaying ball follows the stored samples; otherwise, while moving, a
    /// sample is appended when time passes _launchTime + count * 0.4. Example: with 3 samples
    /// stored the next is due 1.2 s after launch.
    /// </summary>
    public void UpdateShotTimeData()
    {
        if (GameScene.InOnlineGame)
        {
            if (_isReplay)
            {
                SyncShotTimeData();
            }
            else 
            {
                if (!IsResting())
                {
                    float time = _launchTime + (LastShot.TimeData.Count * TIME_PER_UPDATE);
                    if (Time.time >= time)
                    {
                        AddShotTimeData();
                    }
                }
            }
        }
    }

    public void AddShotEvent()
    {
        // Events are recorded only for live online shots, with the current hole, water and
        // out-of-bounds flags.
        if (!_isReplay && GameScene.InOnlineGame)
        {
            LastShot.AddShotEvent(_hole != null, _inWater, _outOfBounds);
        }
    }

    void AddShotTimeData()
    {
        // Samples are taken only between Launch and rest, outside replays and in online games.
        if (!_atRest && !_isReplay && GameScene.InOnlineGame)
        {
            LastShot.AddShotTimeData(transform.position, _rigid.velocity);
        }
    }

    /// <summary>
    /// Applies at most one sample per frame once its time arrives, setting position and velocity
    /// from it; example: index 2 applies at _launchTime + 0.8. The last sample ends replay mode and
    /// plays out the recorded event: 1 enters every hole whose SecretHole is null, water plays a
    /// water tile's impact and sinks the ball, 3 runs out of bounds without waiting for sleep,
    /// anything else rests it.
    /// </summary>
    void SyncShotTimeData()
    {
        int index = _lastSyncedShotDataIndex + 1;
        float time = _launchTime + (index * TIME_PER_UPDATE);

        if (index < LastShot.TimeData.Count && Time.time >= time)
        {
            _lastSyncedShotDataIndex = index;
            _rigid.MovePosition(LastShot.TimeData[index].Pos.ToVector3());
            _rigid.velocity = LastShot.TimeData[index].Dir.ToVector3();
        
            if (index + 1 < LastShot.TimeData.Count)
            {
                _rigid.WakeUp();
            }
            else
            {
                _isReplay = false;

                int curEvent = Convert.ToInt32(LastShot.Event);
                if (curEvent == 1)
                {
                    var holes = GameObject.FindObjectsOfType<GolfHole>();
                    foreach (var hole in holes)
                    {
                        if (hole.SecretHole == null)
                        {
                            StartEnteringHole(hole);
                        }
                    }
                }
                else if (LastShot.HitWater(curEvent))
                {
                    if (!_inWater)
                    {
                        var blocks = GameObject.FindObjectsOfType<TerrainBlock>();
                        for (int i = 0; i < blocks.Length; i++)
                        {
                            if (blocks[i].SurfaceType == TerrainTile.ETileType.Water)
                            {
                                PlayImpactFX(blocks[i].transform);
                                break;
                            }
                        }

                        StartCoroutine(FallIntoWater());
                    }
                }
                else if (curEvent == 3)
                {
                    StartCoroutine(DoOutOfBounds(false));
                }
                else
                {
                    Rest(null);
                }
            }
        }
    }
    
	/// <summary>
	/// Starts a shot: records it online, resets per-shot state, hands the velocity to the
	/// rigidbody, picks roll mode on sticky tiles, plays surface effects and hit sounds, then
	/// raises OnLaunched.
	/// </summary>
	public void Launch(Vector3 velocity, float strengthRatio, bool isPutting, bool isRiskyShot, bool fromReplay)
	{
        _lastSyncedShotDataIndex = -1;

        if (GameScene.InOnlineGame && Multiplayer.CurrentMatch != null && !GameScene.WatchingReplay)
        {
            var match = Multiplayer.CurrentMatch;
            // The returned record becomes LastShot, and later samples and events are appended to
            // it; launching from no tile records index -1.
            LastShot = match.AddShot(transform.position, velocity, strengthRatio, isRiskyShot, isPutting, _currentBlock != null ? _currentBlock.TileIndex : -1);
        }

        if (GameScene.InOnlineGame)
        {
            // The replay flag only changes in online games.
            _isReplay = fromReplay;
        }
        _doneFirstBounce = false;
        _atTee = false;
        _atRest = false;
        _forceRest = false;
        _timeAtRestSpeed = 0f;
        _rigid.WakeUp();
        _rigid.isKinematic = false;
        _rigid.useGravity = true;
        _rigid.velocity = velocity;
		_launchTime = Time.time;
        _launchPos = Transform.position;
        _lastBlock = _currentBlock;
        _puttingVelocity = Vector3.zero;
        _velocity = velocity;

        bool playSound = true;
        if (_currentBlock != null)
        {
            Terrain terrain = _currentBlock.GetComponentInParent<Terrain>();
            if (terrain != null)
            {
                var surfaceData = terrain.TerrainConfig.GetSurfaceDataFromIndex(_currentBlock.TileIndex);
                if (surfaceData != null)
                {
                    // Launching from a StickToSurface tile starts directly in roll mode with the
                    // launch velocity.
                    if (surfaceData.StickToSurface)
                    {
                        _wasStuckLastFrame = true;
                        _rigid.isKinematic = true;
                        _puttingVelocity = velocity;
                    }

                    if (!string.IsNullOrEmpty(surfaceData.ShootSound)) 
                    {
                        MasterAudio.PlaySoundAndForget(surfaceData.ShootSound);
                    }

                    // Surface overrides replace the generic hit sound. A risky shot uses only the
                    // strong override; otherwise shots under half strength use the weak one and
                    // the rest the normal one. An empty override leaves playSound true so the
                    // generic sound below plays.
                    if (isRiskyShot)
                    {
                        if (!string.IsNullOrEmpty(surfaceData.HitBallStrongSoundOverride))
                        {
                            MasterAudio.PlaySoundAndForget(surfaceData.HitBallStrongSoundOverride);
                            playSound = false;
                        }
                    }
                    else if (strengthRatio < 0.5f && !string.IsNullOrEmpty(surfaceData.HitBallWeakSoundOverride))
                    {
                        MasterAudio.PlaySoundAndForget(surfaceData.HitBallWeakSoundOverride);
                        playSound = false;
                    }
                    else if (!string.IsNullOrEmpty(surfaceData.HitBallSoundOverride))
                    {
                        MasterAudio.PlaySoundAndForget(surfaceData.HitBallSoundOverride);
                        playSound = false;
                    }
                }
            }

            ParticleSystem particles = terrain.GetShootFxForSurface(_currentBlock.TileIndex);
            if (particles != null)
            {
                particles.transform.forward = velocity.normalized;
                particles.transform.position = Transform.position;
                particles.Play();
            }

            // In rain, shots that are not putts also play a spray effect, instantiated once from
            // WaterShootFX and reused on later shots.
            if (!isPutting && RainObject.RainInstance != null)
            {
                particles = terrain.GetShootFxForSurface(_currentBlock.TileIndex);
                if (_waterShootFX == null)
                {
                    _waterShootFX = GameObject.Instantiate(WaterShootFX);
                }
                if (_waterShootFX != null)
                {
                    _waterShootFX.transform.forward = velocity.normalized;
                    _waterShootFX.transform.position = Transform.position;
                    _waterShootFX.Play();
                }
            }
        }

        if (playSound)
        {
            // Generic sounds: putts and full shots each use their weak sound below half strength
            // when one is set, and risky full shots use the strong sound.
            if (isPutting)
            {
                if (strengthRatio < 0.5f && !string.IsNullOrEmpty(PuttWeakSound))
                {
                    MasterAudio.PlaySoundAndForget(PuttWeakSound);
                }
                else
                {
                    MasterAudio.PlaySoundAndForget(PuttSound);
                }
            }
            else
            {
                if (strengthRatio < 0.5f && !string.IsNullOrEmpty(HitBallWeakSound))
                {
                    MasterAudio.PlaySoundAndForget(HitBallWeakSound);
                }
                else
                {
                    MasterAudio.PlaySoundAndForget(isRiskyShot ? HitBallStrongSound : HitBallSound);
                }
            }
        }

        if (OnLaunched != null)
        {
            OnLaunched();
        }
	}

	public bool CanAim()
	{
		// Aiming needs a sleeping ball that is not in water, not out of bounds and not entering a
		// hole.
		return _rigid.IsSleeping() && !_inWater && !_outOfBounds && _hole == null;
	}

	/// <summary>
	/// Puts the ball back where the last shot started, frozen and kinematic, with the launch tile
	/// restored and the water and out-of-bounds flags cleared; nothing happens while at the tee.
	/// </summary>
	public void ResetBallToLaunchPos()
    {
		if (!_atTee)
		{ 
            _atRest = true;
            Transform.position = _launchPos;
			UpdateFakeShadow();
			_collider.enabled = true;
			_rigid.velocity = Vector3.zero;
			_rigid.isKinematic = true;
			_rigid.useGravity = false;
			_inWater = false;
			_outOfBounds = false;
			_currentBlock = _lastBlock; 
			_wasStuckLastFrame = false;
			_velocity = _puttingVelocity = Vector3.zero;
			_rigid.Sleep();

            UpdateFlagVisibility();
        }		
	}

    void UpdateFlagVisibility()
    {
        if (_currentBlock != null && _currentBlock.SurfaceType == TerrainTile.ETileType.CutGrass)
        {
            GameScene.Instance.SetFlagActive(false);
        }
        else
        {
            GameScene.Instance.SetFlagActive(true);
        }
    }

    /// <summary>
    /// Teleports and freezes the ball like ResetBallToLaunchPos, and also cancels any hole entry
    /// and sets _forceRest so a sinking coroutine neither continues nor resets the ball.
    /// </summary>
    public void MovePosition(Vector3 newPos)
	{
		Transform.position = newPos;
		UpdateFakeShadow();
		_collider.enabled = true;
		_rigid.velocity = Vector3.zero;
		_rigid.isKinematic = true;
		_rigid.useGravity = false;
		_inWater = false;
		_outOfBounds = false;
		_currentBlock = _lastBlock;
		_wasStuckLastFrame = false;
		_velocity = _puttingVelocity = Vector3.zero;
		_rigid.Sleep();
		_forceRest = true;

        _gotHole = false;
        _hole = null;
        _atRest = true;
    }

    public void OverrideCurrentBlock(TerrainBlock block)
    {
        // Also the launch block, which MovePosition puts the ball back on.
        _lastBlock = _currentBlock = block;
    }

    /// <summary>
    /// Playback reads its samples and final event from this record.
    /// </summary>
    public void SetReplayShotData(MatchData.ShotData shotData)
    {
        LastShot = shotData;
    }

    /// <summary>
    /// Drops the ball straight down: a floor ray from 10 above, 100 long, places it on the hit at
    /// its scaled radius, frozen, and takes that tile. With no floor below, the ball is left
    /// dynamic with gravity and no tile.
    /// </summary>
    public void Reset()
	{
        _atRest = true;
        _atTee = true;
        _hole = null;
        _gotHole = false;
        _isReplay = false;

		int mask = MiscHelper.GetLayerMask("Floor");
		RaycastHit hit;
		Ray ray = new Ray(Transform.position + new Vector3(0f, 10f, 0f), Vector3.down);
		if (Physics.Raycast(ray, out hit, 100f, mask))
		{
			_rigid.Sleep();
			_rigid.isKinematic = true;
			_rigid.useGravity = false;
			Transform.position = hit.point + new Vector3(0f, (_collider.radius * Transform.localScale.y), 0f);
            UpdateFakeShadow();

            _lastBlock  = _currentBlock = hit.collider.GetComponentInParent<TerrainBlock>();
		}
		else
		{
			_rigid.isKinematic = false;
			_rigid.useGravity = true;
			_currentBlock = null;
		}

		_rigid.velocity = Vector3.zero;
		_collider.enabled = true;
		_wasStuckLastFrame = false;
		_puttingVelocity = Vector3.zero;
		_inWater = false;
		_outOfBounds = false;
		_lastBlock = null;
        NonHighlightedBall.SetActive(false);
        Renderer.enabled = true;

        UpdateFlagVisibility();
    }

	public bool IsOutOfBounds()
    {
		// Water counts as out of bounds here.
		return _outOfBounds || _inWater;
	}

    public bool InHole()
    {
        // True from the moment a hole trigger is entered, before the ball has reached the bottom
        // of the cup.
        return _hole != null;
    }
}
