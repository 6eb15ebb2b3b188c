/*
 * Drives a golf game's orbiting camera around the ball. This transform is the pivot, and
 * CameraObj's local position sets the viewing distance and a sideways offset. Start detaches the
 * helper objects, hooks pinch gestures and map resets, and either plays an intro spline or ends
 * the intro at once. Each OnUpdate moves LookTarget back toward the ball and reads touch, mouse or
 * stick input. A press near a resting ball starts an aim, and any other press drags the view
 * around. While aiming, vertical pull sets strength and pitch and horizontal movement sets yaw.
 * UpdateTrajectory or PredictPutt then draws the prediction, and releasing outside the cancel zone
 * calls Ball.Launch. Tutorial flags gate several of these steps, and ShowReplay re-launches an
 * opponent's recorded shots.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ExtensionMethods;

/// <summary>
/// Rotation is applied to this pivot; distance and side offset are applied to CameraObj's local
/// position, whose yz direction is kept and rescaled to the wanted height each frame.
/// </summary>
public class PlayerCamera : GameObjectExt
{
	public GolfBall Ball;
	public Camera CameraObj;
	public bool UseFullAreaForRiskyShots;
	public bool MatchCameraToFogColour = true;

	public LineRenderer PredictionArc;
	public Projector ImpactProjector;
	[Tooltip("x=time, y = alpha")]
	public AnimationCurve PowerShotFadeCurve; // x=time, y = alpha
	public Projector ArcLineShadowProjector;
	public Projector TouchProjector;

	/// <summary>
	/// While aiming a full shot the height is lerped from NearHeight to FarHeight by strength;
	/// FarHeight is also used while the ball is out of bounds.
	/// </summary>
	public float NearHeight = 15;
	public float FarHeight = 25;
	/// <summary>
	/// Putting counterpart of NearHeight/FarHeight, also lerped by strength.
	/// </summary>
	public float NearHeightPutting = 7;
	public float FarHeightPutting = 25;
	
	/// <summary>
	/// Starting value of _currentIdleHeight; pinch and scroll change it within
	/// NearHeight..MaxIdleHeight plus IdleHeightStretchBuffer on each side, and UpdateZoom eases it
	/// back inside the strict range.
	/// </summary>
	public float IdleHeight = 45;
	public float MaxIdleHeight = 60;

	/// <summary>
	/// Target pitch while aiming is lerped between NearPitch and FarPitch by strength; free look
	/// clamps pitch to MinPitch..MaxPitch.
	/// </summary>
	public float NearPitch = 45;
	public float FarPitch = 45;
	public float MinPitch = 15;
	public float MaxPitch = 80;
	
	/// <summary>
	/// Sideways camera offset at the edges while aiming: a horizontal offset of -0.5..0.5 screen
	/// widths maps onto AimArcOffset*0.25..AimArcOffset.
	/// </summary>
	public float AimArcOffset = -5;
	public float AimOffsetScalar = -1000;
	/// <summary>
	/// Touch aiming cancels when the finger is farther than half this ratio from the screen centre,
	/// e.g. 0.9 means beyond 5% or 95% of screen width.
	/// </summary>
	public float EdgeAimScreenRatio = .9f;
	/// <summary>
	/// Base size of the landing-inaccuracy ring, multiplied by the surface, rain and hole
	/// inaccuracy factors.
	/// </summary>
	public float BallEndInaccuracy = 3;
	public float PredictionFXScaleMin = 2;
	
	public Color PredictionArcPowerShotColor = new Color(1, .2f, .2f, 1f);
	public Color PowerShotNormalColor = Color.white;
	public Color PowerShotFocusedColor = Color.yellow;

	/// <summary>
	/// Fraction at the top of the pulled strength range kept as the risky-shot zone; the phone
	/// value is used when the screen is under 3 inches tall.
	/// </summary>
	public float BottomScreenEdgeMargin = .45f;
	public float BottomScreenEdgeMarginPhones = .55f;
	/// <summary>
	/// Cancel threshold on the doubled pull ratio when Screen.dpi is unknown; with a known dpi the
	/// threshold is 1 minus BottomScreenCancelInches in screen-height fractions.
	/// </summary>
	public float BottomScreenCancelRatio = .92f;
	public float BottomScreenCancelInches = .4f;
	public float BottomScreenCancelInchesPowerShot = .2f;

	/// <summary>
	/// Gamepad stick values are turned into a virtual touch offset of axis * screen size * strength
	/// pixels per frame, e.g. 1920 px wide, full stick, 0.01 gives 19.2 px.
	/// </summary>
	public float PadLookStrengthX = .01f;
	public float PadLookStrengthY = .01f;
	public float PadAimStrengthX = .01f;
	public float PadAimStrengthY = .01f;

	public bool CanPullUpToAim;
	/// <summary>
	/// Degrees of yaw applied when the aim curve returns 1 at the screen edge.
	/// </summary>
	public float AimAmountAtEdges = 179;
	/// <summary>
	/// Seconds the touch must stay within 1% of screen width before the aim anchor is moved to the
	/// current touch.
	/// </summary>
	public float AimTimeBeforeCurveReset = 1;
	[Tooltip("0-1: strength of rotation based on diff to center of screen")]
	public AnimationCurve AimAmountCurve; // 0-1: strength of rotation based on diff to center of screen
	[Tooltip("0-1: strength of rotation based on diff to center of screen")]
	public AnimationCurve AimAmountCurvePortrait;
	[Tooltip("0-1: strength of pull back based on source ratio")]
	public AnimationCurve PullBackCurve; // 0-1: strength of pull back based on source ratio

	/// <summary>
	/// FOV eases from MaxFOV toward FocusFOV while the ball is moving or out of bounds, and back
	/// when it rests in bounds.
	/// </summary>
	public float MaxFOV = 70;
	public float MinFOV = 40;
	public float FocusFOV = 40;
	/// <summary>
	/// Fraction of the way from ball to predicted landing point where the pivot sits while aiming;
	/// chosen by shot type in OnUpdate.
	/// </summary>
	public float MinCameraFocusRatio = .55f;
	public float MaxCameraFocusRatio = .55f;
	public float PowerShotCameraFocusRatio = .45f;
	public float PuttingCameraFocusRatio = .4f;

	public float TimeBeforeTutorial = 3;
	/// <summary>
	/// Starts large so the post-shot fade block does nothing until a launch sets it to 0.
	/// </summary>
	float _timeSinceShot = 999;

	float _focusInterp;
	bool _draggingCamera;
	bool _aimingBall;
	Vector3 _lastTouch;
	Vector3 _lastAimTouch;
	float _timeAimIsStuck;
	
	Vector3 OriginalLookAngles;
	bool _wasPaused;

	bool _isPinching;
	float _idleHeightAtPinchStart;
	float _pinchRestoreRatio;
	float _idleHeightAtPinchEnd;
	float _targetBlendRatio;
	Vector3 _oldBlendTargetPos;

	/// <summary>
	/// Angular speed in degrees per second, with x for pitch and y for yaw; applied to the pivot
	/// and decayed every frame it is non-zero.
	/// </summary>
	Vector2 _rotateSpeed = Vector2.zero;
	Vector3 _startAimAngle = Vector3.zero;
	/// <summary>
	/// Screen-width fractions (0..1) where the aim began; _startTouchForAim is the yaw anchor that
	/// can be re-set when the touch stalls.
	/// </summary>
	float _startTouch = .5f;
	float _startTouchForAim = .5f;
	float _lastStickAimRatio;
	bool _aimedWithTouch;
	float _aimTime;

	/// <summary>
	/// One power sample with its timestamp, used to pick the power held shortly before a touch
	/// release.
	/// </summary>
	struct AimRatio
	{
		public float Ratio;
		public float Time;
	}

	/// <summary>
	/// Holds at most the 20 newest samples; cleared when an aim starts.
	/// </summary>
	Queue<AimRatio> _aimRatios = new Queue<AimRatio>();

	public UnityStandardAssets.ImageEffects.DepthOfField dof;
	float _dofMaxAperture;

	[DarkTonic.MasterAudio.SoundGroupAttribute]
	public string BallReadySound;
	float _timeHeldInPowerShotLocation;
	float _lastPowerShotYaw;

	public Transform LookTarget;
	bool _blendCameraHeightInstantly = true;
	/// <summary>
	/// Blend factor 0..1 from _initCameraDist to the target height; reset to 0 to start a smooth
	/// height change.
	/// </summary>
	float _cameraDistLerp = 1;
	/// <summary>
	/// Seconds since the player last panned; once past TimeAfterMoveForRestore, _moveRestoreRatio
	/// climbs to 1 and LookTarget slides from _oldMoveTarget to the ball.
	/// </summary>
	float _timeSinceMove = 0;
	float _moveRestoreRatio = 0;
	Vector3 _oldMoveTarget;

	bool _wasRealShot;
	bool _hasAimedEnough;
	bool _hadRiskyShot;
	bool _lastRiskyShotWasPerfect;
	bool _wasPutt;
	float _lastAimAmount;
	public float IdleHeightStretchBuffer = 5;

	/// <summary>
	/// Whether the ball was resting in bounds last frame; a false-to-true change restarts the
	/// height blend.
	/// </summary>
	bool _ballWasSleeping = true;
	public float TimeAfterMoveForRestore = 2;

	/// <summary>
	/// Shake state read by ProcessCameraShake; intensity drops by _cameraShakeDecay per second.
	/// </summary>
	bool _isCameraShakeActive;
	float _cameraShakeIntensity;
	float _cameraShakeDecay = 3;

	/// <summary>
	/// Risky shots cycle through these curves: RiskyShotCurve gives the shakiness,
	/// RiskyShotCircleCurve the ring size, over RiskyShotCycleDuration seconds once a random delay
	/// between the Min and Max times has passed.
	/// </summary>
	public AnimationCurve RiskyShotCurve;
	public AnimationCurve RiskyShotCircleCurve;
	public float RiskyShotCycleDuration = 4;
	public float RiskyShotMinTimeAtMaxRisk = 3;
	public float RiskyShotMaxTimeAtMaxRisk = 5;
	float _riskyShotCycleStartTime;

	public float InitialCameraDuration = 2;
	/// <summary>
	/// Static, so it is shared by all instances and outlives the scene; Start clears it and
	/// EndCameraIntro sets it.
	/// </summary>
	static bool _doneInitialCamera = false;

	public AnimationCurve ControllerAxisCurve;

	/// <summary>
	/// Set from outside to cut short every wait in ShowReplay; ShowReplay clears it when done.
	/// </summary>
	[NonSerialized]
	public bool SkipReplay;

	[NonSerialized]
	public bool ReplayActive;

	bool _usingSticks;
	bool _hasUsedSticks;
	bool _inToggleAimMode;
	/// <summary>
	/// True while an aim begun by a press is active; it makes the aim's height change blend
	/// smoothly instead of jumping.
	/// </summary>
	bool _blendingFromTouch;
	float _initCameraDist;
	float _currentIdleHeight;
	bool _canShowArcShadow = true;

	TKPinchRecognizer _recognizer;

	bool _shownLookVertTutorial;
	bool _passedLookVertTutorial;
	bool _passedLookHorizTutorial;
	bool _passedLookFlagTutorial;
	bool _passedAimBallTutorial;
	bool _passedShootBallTutorial;
	bool _showRiskyTutorial;
	bool _shownRiskyTutorial;
	bool _passedRiskyTutorial;
	bool _passedCancelTutorial;
	bool _shownCancelTutorial;
	bool _mustShowFreeLookTutorial;
	bool _passedFreeLookTutorial;

	bool _shownFreeLookTutorial;
	Vector3 _lastTutorialCamAngles;
	float _totalTutorialCamAnglesMoved;

	float _timeActive;
	float _timeSinceCameras;

	public static bool IntroCameraFinished
	{
		get { return _doneInitialCamera; }
	}

	public delegate void OnShowCancelShotPromptChangedDelegate(bool show);
	/// <summary>
	/// Invoked with true when an aim that already reached real-shot strength drops back to cancel,
	/// and with false on launch, cancel, pinch-cancel or map reset.
	/// </summary>
	public static OnShowCancelShotPromptChangedDelegate OnShowCancelShotPromptChanged;

	bool _inCameraSpline;
	GolfHole _tutorialGolfHole;
	Terrain _mainTerrain;

	void Start()
	{
		// The static flag survives scene reloads, so it is cleared here before any intro runs.
		_doneInitialCamera = false;

		// Once the aim tutorial has been seen, every look, aim and shoot step counts as passed.
		_shownLookVertTutorial = _passedLookVertTutorial = _passedLookHorizTutorial =
			_passedLookFlagTutorial = _passedAimBallTutorial = _passedShootBallTutorial = GameData.ShownAimTutorial;
		
		_shownRiskyTutorial = _passedRiskyTutorial = GameData.ShownRiskyTutorial;
		// The risky-shot tutorial is queued only after the aim tutorial and only if it has not
		// been shown yet.
		_showRiskyTutorial = _shownLookVertTutorial && !_shownRiskyTutorial;
		
		_passedCancelTutorial = GameData.PassedCancelTutorial;
		
		QualitySettingData qualityInfo = QualitySettingData.GetQualityInfo();

		// Gamepad players skip the separate vertical and horizontal look steps and get one
		// free-look step instead.
		if (InputHelper.IsUsingGamepad && !_passedAimBallTutorial)
		{
			_shownLookVertTutorial = _passedLookVertTutorial = _passedLookHorizTutorial = true;
			_mustShowFreeLookTutorial = true;
		}

		// Multiplayer marks the risky tutorial as shown and passed; the risky zone later requires
		// _shownRiskyTutorial.
		if (GameScene.InMultiplayerGame)
		{
			_shownRiskyTutorial = _passedRiskyTutorial = true;
			_showRiskyTutorial = true;
		}

		GameScene.OnResetMap += OnResetMap;

		// Only the first hole without a SecretHole is used: it becomes the look-at-flag target
		// while that step is pending, and its parent Terrain bounds later clamp panning.
		GolfHole[] holes = FindObjectsOfType<GolfHole>();
		foreach (GolfHole h in holes)
        {
            if (h.SecretHole == null)
			{
				if (!_passedLookFlagTutorial)
				{
					_tutorialGolfHole = h;
				}				

				Transform t = h.transform.parent;
				if (t != null)
				{
					_mainTerrain = t.GetComponent<Terrain>();
				}

				break;
			}
        }

        // Helpers are detached so the pivot's rotation and movement do not carry them along.
        PredictionArc.transform.parent = null;
        PredictionArc.gameObject.SetActive(false);

        Ball.Transform.parent = null;
        LookTarget.transform.parent = null;
        transform.parent = null;

        ImpactProjector.transform.parent = null;
        ImpactProjector.gameObject.SetActive(false);

        // The ball-ready marker is visible only after the shooting tutorial has been passed.
        TouchProjector.gameObject.SetActive(_passedShootBallTutorial);
        TouchProjector.transform.parent = null;

		_currentIdleHeight = IdleHeight;
		_recognizer = new TKPinchRecognizer();
		_recognizer.gestureRecognizedEvent += PinchRecognized;
		_recognizer.gestureCompleteEvent += PinchCompleted;
		TouchKit.addGestureRecognizer(_recognizer);

		// Restored by OnResetMap.
		OriginalLookAngles = transform.eulerAngles;

		CameraTarget ct = FindObjectOfType<CameraTarget>();
		if (ct != null)
		{
			// Delays the look-target restore so it starts InitialCameraDuration seconds from now,
			// e.g. 2 - 2 = 0 starts it after 2 seconds.
			_timeSinceMove = TimeAfterMoveForRestore - InitialCameraDuration;

			SplineController sc = ct.GetComponent<SplineController>();
			if (sc != null)
			{
				_inCameraSpline = true;
				Transform finalNode = sc.GetFinalNode();
				if (finalNode != null)
				{
					if (sc.AllowFinalNodeLookAt)
					{
						// Builds the idle camera offset by keeping x and rescaling the yz
						// direction to the idle height.
						Vector3 finalPos = CameraObj.transform.localPosition;
						float startX = finalPos.x;

						finalPos.x = 0;
						finalPos.Normalize();
						finalPos *= _currentIdleHeight;
						finalPos.x = startX;

						// The camera is placed at the spline's final node looking at the ball, and
						// that rotation is copied to the node and the pivot. The resulting idle
						// world position is written back to the node, so the spline ends exactly
						// where normal play starts.
						CameraObj.transform.position = finalNode.transform.position;
						CameraObj.transform.LookAt(Ball.Transform);

						finalNode.transform.eulerAngles = CameraObj.transform.eulerAngles;
						transform.eulerAngles = CameraObj.transform.eulerAngles;
						CameraObj.transform.localPosition = finalPos;

						finalNode.transform.position = CameraObj.transform.position;
					}

					sc.TargetTransform = CameraObj.transform;
					StartGameCoroutine(DoIntroCameraSpline(sc));
				}
			}
			else
			{
				// Without a spline the camera simply starts looking at the CameraTarget.
				LookTarget.position = ct.transform.position;
			}
		}
		else
		{
			// No intro: the restore is already complete and the intro is ended at once.
			_moveRestoreRatio = 1;
			_timeSinceMove = TimeAfterMoveForRestore;
			EndCameraIntro();
		}

		// Online replays are played here, and aiming stays locked while they run.
		if (GameScene.WatchingReplay && GameScene.InOnlineGame)
		{
			StartCoroutine(ShowReplay());
		}
		
		// Pivot, pan origin and blend origin all start at the look target, so no blend or restore
		// jumps on the first frame.
		_oldMoveTarget = LookTarget.position;
		transform.position = LookTarget.position;
		_oldBlendTargetPos = transform.position;

		// The shadow projector is hidden for good on quality levels without arc shadows;
		// UpdateTrajectory also checks this flag.
		_canShowArcShadow = qualityInfo.EnableArcShadow;
		if (!_canShowArcShadow)
		{
			ArcLineShadowProjector.gameObject.SetActive(false);
		}

		if (MatchCameraToFogColour)
		{
			CameraObj.backgroundColor = RenderSettings.fogColor;
		}
	}

	void OnDestroy()
	{
		// Unhooks the static event and the gesture recognizer so they do not call into a destroyed
		// object.
		GameScene.OnResetMap -= OnResetMap;

		_recognizer.gestureRecognizedEvent -= PinchRecognized;
		_recognizer.gestureCompleteEvent -= PinchCompleted;

		TouchKit.removeGestureRecognizer(_recognizer);
	}

	/// <summary>
	/// Freezes Time.timeScale while the spline starts, then restores it to 1 after a 0.5 s
	/// GameRealTimer expires.
	/// </summary>
	IEnumerator DoIntroCameraSpline(SplineController controller)
	{	
		controller.StartFollow(OnEndCameraSpline);		
		Time.timeScale = 0;

		GameRealTimer timer = new GameRealTimer(.5f);
		while (!timer.Expired)
		{
			yield return null;
		}
		
		Time.timeScale = 1;
	}

	/// <summary>
	/// Hands control from the spline to the pivot by moving the camera's world rotation onto the
	/// pivot and zeroing the camera's local angles.
	/// </summary>
	void OnEndCameraSpline()
	{
		_inCameraSpline = false;
		LookTarget.position = transform.position;
		transform.eulerAngles = CameraObj.transform.eulerAngles;
		CameraObj.transform.localEulerAngles = Vector3.zero;
		OriginalLookAngles = transform.eulerAngles;
		// Setting _timeActive to TimeBeforeTutorial lets the tutorial checks fire on the next
		// update.
		_timeActive = TimeBeforeTutorial;
		_timeSinceCameras = 0;
		EndCameraIntro();
	}

	void EndCameraIntro()
	{
		_doneInitialCamera = true;
		_timeSinceCameras = 0;
	}

	public override void OnUpdate()
	{
		// While the spline runs or the game is paused nothing moves; _wasPaused is still recorded
		// so the PadA press that unpauses is not read as a new press.
		if (_inCameraSpline || TimeHelper.Paused)
		{
			_wasPaused = TimeHelper.Paused;
			return;
		}

		// During an online replay the camera may be dragged but no aim can start.
		bool lockCamera = GameScene.WatchingReplay && GameScene.InOnlineGame;

		_timeActive += Time.deltaTime;
		_timeSinceCameras += Time.deltaTime;

		GameScene.Instance.GameData.Stats.TimePlayed += Time.deltaTime;

        // After the pan delay, or while aiming, LookTarget eases from the last pan point to the
        // ball over about one second with a cubic ease.
        if (!_isPinching)
        {
			_timeSinceMove += Time.deltaTime;
			if (_timeSinceMove > TimeAfterMoveForRestore || _aimingBall)
			{
				_moveRestoreRatio = Mathf.MoveTowards(_moveRestoreRatio, 1, Time.deltaTime);

				float f = iTween.FloatInterp(0, 1, _moveRestoreRatio, iTween.EaseType.easeInOutCubic);
				Vector3 newPos = Vector3.Lerp(_oldMoveTarget, Ball.Transform.position, f);
				// Targets below y = 0 are pulled further down toward -3, e.g. y = -2 gives f = 0.5
				// and a new y of -2.5.
				if (newPos.y < 0)
				{
					f = Mathf.Min(1, -newPos.y / 4);
					newPos.y = iTween.FloatInterp(newPos.y, -3, f, iTween.EaseType.linear);
				}

				LookTarget.position = newPos;

				// The intro counts as finished once the restore is halfway.
				if (!_doneInitialCamera && _moveRestoreRatio >= .5f)
				{
					EndCameraIntro();
				}
			}        
		}

		Vector3 backVec = LookTarget.position;

        #region Focus field of view and goto back
        // Moves 0..1 at one unit per game second: 0 when the ball rests in bounds, 1 otherwise.
        _focusInterp = Mathf.MoveTowards(_focusInterp, (Ball.IsResting() && !Ball.IsOutOfBounds()) ? 0 : 1, TimeHelper.GameTime.DeltaTime);
		CameraObj.fieldOfView = iTween.FloatInterp(MaxFOV, FocusFOV, _focusInterp, iTween.EaseType.easeInOutCubic);

		// The camera's local offset length is its current distance from the pivot.
		Vector3 camPos = CameraObj.transform.localPosition;
		float height = camPos.magnitude;
		float targetHeight = height;

		bool lookToTee = false;
		Vector3 targetPos = GetMousePos();

		#region Tutorial triggers
		// At most one tutorial is opened per frame, in this priority order.
		if (_timeActive > TimeBeforeTutorial)
		{
			if (!_shownLookVertTutorial)
            {                
                _shownLookVertTutorial = true;
				_totalTutorialCamAnglesMoved = 0;
				GameUI.Instance.TutorialUI.ShowTutorial(GameScene.Instance.GameData.GetTutorial(TutorialData.TutorialType.CameraLookVert));
            }
			else if (_mustShowFreeLookTutorial && !_shownFreeLookTutorial)
			{
				_shownFreeLookTutorial = true;
				_totalTutorialCamAnglesMoved = 0;
				GameUI.Instance.TutorialUI.ShowTutorial(GameScene.Instance.GameData.GetTutorial(TutorialData.TutorialType.CameraLookHoriz));
			}            
			else if (!_shownRiskyTutorial && _showRiskyTutorial)
            {
                _shownRiskyTutorial = true;
                GameUI.Instance.TutorialUI.ShowTutorial(GameScene.Instance.GameData.GetTutorial(TutorialData.TutorialType.RiskyShot));
            }
		}
		#endregion

		// Stick input is shaped by ControllerAxisCurve horizontally and by SmoothLerp vertically,
		// keeping the sign.
		float stickHoriz = InputHelper.GetHorizAxis();
		float stickVert = InputHelper.GetVertAxis();
		// The alternate look axis is used only outside aiming and only when the main vertical axis
		// is idle.
		if (stickVert == 0 && !_aimingBall)
		{
			stickVert = InputHelper.GetAltVertLookAxis();
		}

		stickHoriz = ControllerAxisCurve.Evaluate(Mathf.Abs(stickHoriz)) * Mathf.Sign(stickHoriz);
		stickVert = MathHelper.SmoothLerp(0, 1, Mathf.Abs(stickVert)) * Mathf.Sign(stickVert);
		_lastVertAxis = stickVert;

		if (_aimingBall)
		{
			// Horizontal stick is inverted while aiming so yaw turns the opposite way to free
			// look.
			stickHoriz = -stickHoriz;
		}

		// With sticks, targetPos is built from _lastTouch plus a stick offset, standing in for a
		// finger; aiming uses only the horizontal part.
		if (_usingSticks || _inToggleAimMode)
		{
            if (_draggingCamera)
            {
                targetPos.x = _lastTouch.x + stickHoriz * Screen.width * PadLookStrengthX;
                targetPos.y = _lastTouch.y + stickVert * Screen.height * PadLookStrengthY;
            }
            else
            {
                targetPos.x = _lastTouch.x + stickHoriz * Screen.width * PadAimStrengthX;
            }
		}
		// Snapshot taken before this frame can enter toggle-aim mode, so the PadA press that
		// starts an aim cannot also launch it.
		bool oldAimMode = _inToggleAimMode;
		#endregion

		#region Beat PowerShotFadeCurve
		// Runs only for up to 5 seconds after a launch and only while the impact ring is still
		// visible.
		if (_timeSinceShot < 5 && !_aimingBall && ImpactProjector.gameObject.activeSelf)
		{
			_timeSinceShot += Time.deltaTime;
			float alpha = PowerShotFadeCurve.Evaluate(_timeSinceShot);
			Color col = ImpactProjector.material.GetColor("_Color");
			col.a = alpha;
			ImpactProjector.material.SetColor("_Color", col);

			if (_lastRiskyShotWasPerfect)
			{
				// After a perfect risky shot the ring shrinks by 2 units per second down to
				// PredictionFXScaleMin.
				ImpactProjector.orthographicSize = Mathf.Max(PredictionFXScaleMin, ImpactProjector.orthographicSize - Time.deltaTime * 2);
			}

			if (alpha <= Mathf.Epsilon)
			{
				ImpactProjector.gameObject.SetActive(false);
			}
		}
		#endregion

		if (_aimingBall)
		{
			// Releasing stops any yaw spin carried over from the press.
			if (Input.GetMouseButtonUp(0) || (oldAimMode && _usingSticks && Input.GetButtonDown("PadA")))
			{
				_rotateSpeed = Vector3.zero;
			}
			else
			{
				if (stickHoriz != 0 || stickVert != 0)
				{
					_usingSticks = _hasUsedSticks = true;
				}
				else
				{
					_usingSticks = false;
				}

				// Touch aiming maps the finger's offset from the anchor directly to yaw instead of
				// using a speed.
				if (!_hasUsedSticks)
				{
					float currentRatio = targetPos.x / Screen.width;

					// If the touch stalls within 1% of screen width for AimTimeBeforeCurveReset
					// seconds while more than 5% from the anchor, the anchor moves to the touch.
					// Further drags then turn from the current yaw.
					if (Mathf.Abs(currentRatio - _lastAimAmount) < .01f)
					{
						_timeAimIsStuck += Time.deltaTime;
						if (_timeAimIsStuck > AimTimeBeforeCurveReset && Mathf.Abs(currentRatio - _startTouchForAim) > .05f)
						{
							_startTouchForAim = currentRatio;
							_startAimAngle.y = transform.eulerAngles.y;
							_timeAimIsStuck = 0;
						}
					}
					else
					{
						_timeAimIsStuck = 0;
					}

					_lastAimAmount = currentRatio;
					// The offset is clamped to half a screen and doubled into -1..1, e.g. anchor
					// 0.5 and touch 0.75 give 0.5. It is negated unless InvertAimDir is set, then
					// passed through the curve and scaled by AimAmountAtEdges.
					float diff = (currentRatio - _startTouchForAim);
					diff = Mathf.Clamp(diff, -.5f, .5f) * 2;
					if (!GameData.InvertAimDir)
						diff *= -1;

					// Landscape screens use AimAmountCurve and portrait screens use
					// AimAmountCurvePortrait.
					float aimAmount = Mathf.Sign(diff) * (Screen.width > Screen.height ? AimAmountCurve : AimAmountCurvePortrait).Evaluate(Mathf.Abs(diff));
					Vector3 angles = transform.eulerAngles;
					angles.y = _startAimAngle.y + aimAmount * AimAmountAtEdges;
					transform.eulerAngles = angles;
					_rotateSpeed.y = 0;
				}
				else
				{
					// Stick aiming drives yaw speed instead: 10000 * dx / width, e.g. 19.2 px on
					// 1920 px gives 100 degrees per second.
					float diff = targetPos.x - _lastTouch.x;
					if (diff != 0)
					{
						_rotateSpeed.y = 10000 * diff / Screen.width;
					}
					_lastTouch = targetPos;
				}
			}
			_lastTouch = targetPos;
		}
		else
		{
			// A new press is accepted while the ball rests, after its first bounce, or when the
			// last shot was a putt.
			if (Ball.IsResting() || Ball.DoneFirstBounce || _wasPutt)
			{
				if (Ball.IsResting())
				{
					// Zoom applies only at rest; an out-of-bounds ball snaps the pivot to the
					// target and uses FarHeight.
					UpdateZoom(false);

					lookToTee = Ball.IsOutOfBounds();
					targetHeight = !Ball.IsOutOfBounds() ? _currentIdleHeight : FarHeight;
				}

				if (!_draggingCamera)
				{
					// A new press decides between starting an aim and dragging the view.
					if (Input.GetMouseButtonDown(0) || (Input.GetButtonDown("PadA") && !_wasPaused) || stickVert != 0 || stickHoriz != 0)
					{
                        Camera c = CameraObj.GetComponent<Camera>();
                        Vector3 ballPos = c.WorldToScreenPoint(Ball.Transform.position);
                        ballPos.z = 0;
                        float dist = (targetPos - ballPos).magnitude;
						// Counts as on the ball within 100 px, or within a quarter inch when dpi
						// is known, e.g. 326 dpi gives about 81 px.
						bool closeToBall = dist < 100;
						if (Screen.dpi > 0)
						{
                            float inchDist = dist / Screen.dpi;
							closeToBall = inchDist < .25f;
						}

						// PadA moves the virtual touch onto the ball, forces it to count as close,
						// and enters toggle-aim mode.
						if (Input.GetButtonDown("PadA"))
						{
							targetPos = ballPos;
							_inToggleAimMode = true;
							closeToBall = Input.GetButtonDown("PadA");
							_hasUsedSticks = true;
						}
						else
						{
							_inToggleAimMode = false;
						}

						if (stickVert != 0 || stickHoriz != 0)
						{
							_usingSticks = _hasUsedSticks = true;
						}
						else if (Input.GetMouseButtonDown(0))
						{
							_hasUsedSticks = false;
						}

                        // An aim starts only after the look-at-flag step has been passed; every
                        // per-aim value below is reset so nothing leaks from the previous shot.
                        if (closeToBall && !_isPinching && Ball.CanAim() &&
							!lockCamera)
                        {
							if (_passedLookFlagTutorial)
							{
								targetHeight = NearHeight;
								_initCameraDist = height;
								_cameraDistLerp = 0;
								_blendingFromTouch = true;

								_aimingBall = true;
								_hadRiskyShot = false;
								_aimedWithTouch = false;
								_aimTime = 0;

								_timeHeldInPowerShotLocation = 0;

								_aimRatios.Clear();

								_lastAimTouch = targetPos;
								// Anchors are screen-width fractions of the press point.
								_startTouch = targetPos.x / Screen.width;
								_startTouchForAim = _startTouch;
								_lastAimAmount = _startTouch;
								_timeAimIsStuck = 0;
								_hasAimedEnough = false;
								_wasRealShot = false;
								_startAimAngle = transform.eulerAngles;
								_lastStickAimRatio = 0;

								if (!_passedAimBallTutorial)
								{
									_passedAimBallTutorial = true;
									GameUI.Instance.TutorialUI.CompleteTutorial(OnAimTutorialFinished);						
								}

								// The cancel tutorial appears on touch aims only, once the aim
								// tutorial is done and the risky tutorial is not pending.
								if (!_shownCancelTutorial && !_passedCancelTutorial && !_inToggleAimMode && GameData.ShownAimTutorial)
								{
									if (!_showRiskyTutorial || _passedRiskyTutorial)
									{
										_shownCancelTutorial = true;
										GameUI.Instance.SecondaryTutorialUI.ShowTutorial(GameScene.Instance.GameData.GetTutorial(TutorialData.TutorialType.CancelShot));
									}
								}
                            }
						}
						else if (!_draggingCamera && _doneInitialCamera && !Input.GetButtonDown("PadA"))
						{							
							_draggingCamera = true;							
							_lastTutorialCamAngles = c.transform.eulerAngles;
						}

						_lastTouch = targetPos;
					}
				}
			}
		}

		// Held input: a drag turns finger movement since last frame into rotation speed.
		if (Input.GetMouseButton(0) || _inToggleAimMode || stickHoriz != 0 || stickVert != 0)
		{
			if (_draggingCamera)
			{
                float diff = targetPos.x - _lastTouch.x;

                // With sticks, yaw speed is replaced only when the stick moved horizontally, so a
                // spin keeps coasting.
                if (!_usingSticks || _inToggleAimMode || diff != 0)
				{
					_rotateSpeed.y = 10000 * diff / Screen.width;
				}
				// Pitch speed is 3000 * dy / height in degrees per second.
				_rotateSpeed.x = 3000 * (_lastTouch.y - targetPos.y) / Screen.height;

				_lastTouch = targetPos;

				// During the look tutorials the other axis is frozen, and more than 20 degrees of
				// total turning on the taught axis completes the step.
				if (!_passedLookVertTutorial)
				{
					_rotateSpeed.y = 0;
					_totalTutorialCamAnglesMoved +=
						Mathf.Abs(Mathf.DeltaAngle(CameraObj.transform.eulerAngles.x, _lastTutorialCamAngles.x));
					_lastTutorialCamAngles = CameraObj.transform.eulerAngles;
					if (_totalTutorialCamAnglesMoved > 20)
					{
						GameUI.Instance.TutorialUI.CompleteTutorial(OnLookVertTutorialFinished);						
					}
				}
				else if (!_passedLookHorizTutorial)
				{
					_rotateSpeed.x = 0;
					_totalTutorialCamAnglesMoved +=
						Mathf.Abs(Mathf.DeltaAngle(CameraObj.transform.eulerAngles.y, _lastTutorialCamAngles.y));
					_lastTutorialCamAngles = CameraObj.transform.eulerAngles;
					if (_totalTutorialCamAnglesMoved > 20)
					{
						GameUI.Instance.TutorialUI.CompleteTutorial(OnLookHorizTutorialFinished);						
					}
				}
				else if (_shownFreeLookTutorial && !_passedFreeLookTutorial)
				{
					_totalTutorialCamAnglesMoved +=
						Mathf.Abs(Mathf.DeltaAngle(CameraObj.transform.eulerAngles.y, _lastTutorialCamAngles.y));
					_lastTutorialCamAngles = CameraObj.transform.eulerAngles;
				    if (_totalTutorialCamAnglesMoved > 20)
				    {
				        GameUI.Instance.TutorialUI.CompleteTutorial(OnLookHorizTutorialFinished);						
				    }
				}
				else if (!_passedLookFlagTutorial && _tutorialGolfHole != null)
				{
					// The flag step completes once the camera faces the tutorial hole within 1
					// degree with pivot pitch under 50.
					float lookAngle = MathHelper.AngleFromSourceToTargetPos(CameraObj.transform,
						CameraObj.transform.eulerAngles.y, _tutorialGolfHole.transform.position);

					lookAngle = Mathf.Abs(lookAngle);
                    if (lookAngle < 1f)
					{
						if (transform.eulerAngles.x < 50)
						{
							GameUI.Instance.TutorialUI.CompleteTutorial(OnLookFlagTutorialFinished);
						}
					}
				}
				
				// Panning delay restarts only while the look-target restore has not begun.
				if (_moveRestoreRatio == 0)
				{
					_timeSinceMove = 0;
				}
			}		
		}
		else if (_draggingCamera)
		{
			_draggingCamera = false;
			_usingSticks = false;

			if (Input.GetMouseButtonUp(0) || stickHoriz == 0 || stickVert == 0)
			{
				_rotateSpeed.y = Mathf.Clamp(_rotateSpeed.y, -1000, 1000);
			}
		}
		else
		{
			_usingSticks = false;
			_rotateSpeed.x = Mathf.MoveTowards(_rotateSpeed.x, 0, 1500 * Time.deltaTime);
		}

		// Rotation uses game time and pitch is clamped. The speed's length then decays by 500/s
		// after stick use or 3000/s otherwise, e.g. a 1000/s touch spin stops in one third of a
		// second.
		if (_rotateSpeed.sqrMagnitude != 0 && !_isPinching)
		{
			Vector3 angles = transform.eulerAngles;
			angles.x += _rotateSpeed.x * TimeHelper.GameTime.DeltaTime;
			angles.x = Mathf.Clamp(angles.x, MinPitch, MaxPitch);
			angles.y += _rotateSpeed.y * TimeHelper.GameTime.DeltaTime;
			transform.eulerAngles = angles;

			float mag = _rotateSpeed.magnitude;
			mag = Mathf.MoveTowards(mag, 0, TimeHelper.GameTime.DeltaTime * (_hasUsedSticks ? 500 : 3000));
			_rotateSpeed = _rotateSpeed.normalized * mag;
		}

		#region Process aiming
		if (_aimingBall)
		{
			// The pull anchor drifts toward the screen centre at 200 px per second, so holding
			// still slowly changes the pull.
			Vector3 screenCentre = new Vector3(.5f * Screen.width, .5f * Screen.height, 0);
			_lastAimTouch = Vector3.MoveTowards(_lastAimTouch, screenCentre, Time.deltaTime * 200);
			_startTouch = Mathf.MoveTowards(_startTouch, screenCentre.x / Screen.width, Time.deltaTime * 200);

			// Downward pull from the anchor as a fraction of screen height, doubled and capped at
			// 1, e.g. 270 px on 1080 gives 0.5. Upward pull is negative unless CanPullUpToAim is
			// set.
			float screenRatio = (_lastAimTouch.y - targetPos.y) / Screen.height;
			if (CanPullUpToAim)
			{
				screenRatio = Mathf.Abs(screenRatio);
			}

			screenRatio = 2 * Mathf.Min(.5f, screenRatio);
			bool inCancelZone = false;
			if (_hasUsedSticks)
			{
				// On sticks, pushing down raises strength directly.
				screenRatio = -stickVert;
			}
			else
			{
				// Cancel when the pull passes the threshold, e.g. 326 dpi and 1334 px with 0.4
				// inches gives 1 - 130.4/1334 ≈ 0.90, or when the finger leaves the horizontal
				// band.
				float realCancelRatio = Screen.dpi == 0 ? BottomScreenCancelRatio : (1 - BottomScreenCancelInches * Screen.dpi / Screen.height);

				if (screenRatio > realCancelRatio)
				{
					inCancelZone = true;
				}
				else
				{
					float diff = targetPos.x / Screen.width - .50f;
					float halfMargin = EdgeAimScreenRatio * .5f;
					if (Mathf.Abs(diff) > halfMargin)
					{
						inCancelZone = true;
					}
				}

				_lastStickAimRatio = screenRatio;							
			}

			// The ratio changes by at most 2 per second from last frame's value, so full strength
			// takes at least half a second.
			screenRatio = Mathf.Clamp01(screenRatio);

			screenRatio = Mathf.MoveTowards(_lastStickAimRatio, screenRatio, Time.deltaTime * 2);
			_lastStickAimRatio = screenRatio;

			float riskyRatio = 0;
			bool useRisky = false;
			// Surface rules come from the terrain tile the ball lies on; with no block, the
			// defaults below apply.
			TerrainBlock tb = Ball.CurrentBlock;
			SurfaceData targetSurface = null;
			if (tb != null)
			{				
				Terrain t = tb.GetComponentInParent<Terrain>();
				if (t != null)
				{
					targetSurface = t.TerrainConfig.GetSurfaceDataFromIndex(tb.TileIndex);
				}
			}
			// Screens of unknown dpi are treated as 9 inches tall.
			float screenHeightInches = Screen.dpi == 0 ? 9 : (Screen.height / Screen.dpi);
			float marginForCancel = screenHeightInches < 3 ? BottomScreenEdgeMarginPhones : BottomScreenEdgeMargin;
			screenRatio = PullBackCurve.Evaluate(screenRatio);

			// In the top margin of the range on a surface that allows it, risky mode turns on once
			// past 1 - 0.6 * margin and strength is forced to 1. For example, margin 0.45 turns
			// risky mode on above 0.73. RiskyRatio is either 0 or 1 after this.
			if (screenRatio > 1 - marginForCancel && _shownRiskyTutorial && targetSurface != null && targetSurface.AllowsRiskyShot)
			{
				riskyRatio = Mathf.InverseLerp(1 - marginForCancel * .6f, 1 - marginForCancel * .4f, screenRatio);
				if (riskyRatio > 0)
				{
					riskyRatio = 1;
					useRisky = true;

					if (!_passedRiskyTutorial && _shownRiskyTutorial)
					{
						_passedRiskyTutorial = true;
						GameData.ShownRiskyTutorial = true;
						GameUI.Instance.TutorialUI.CompleteTutorial(null);
					}
				}
				screenRatio = 1;
			}
			else
			{
				// Below the risky zone the remaining range is stretched to 0..1, e.g. margin 0.45
				// and 0.275 give 0.5.
				screenRatio = Mathf.Min(1, MathHelper.InverseLerp(0, 1 - marginForCancel, screenRatio));	
			}
			
			float strengthRatio = screenRatio;

			// Launch direction is the camera's flat forward, tilted by a pitch lerped from the
			// ball's minimum to maximum shoot pitch by strength.
			Vector3 aimDir = CameraObj.transform.forward;
			aimDir.y = 0;
			aimDir.Normalize();
			aimDir.y = Mathf.Tan(Mathf.Deg2Rad * Mathf.Lerp(Ball.MinShootPitch, Ball.MaxShootPitch, screenRatio));
			aimDir.Normalize();
			
            float inaccuracyScalar = screenRatio;
			float strengthScalar = 1;
            bool stickToSurface = false;
            float frictionForPutt = .5f;

			float riskyInaccuracyMultiplier = 6;

			float riskyStrengthScalar = 1;

			if (GameScene.CurrentHole != null)
			{
				aimDir.y *= GameScene.CurrentHole.PitchScalar;
			}

            // The lie's surface scales strength, inaccuracy, risky factors, arc length and pitch.
            if (targetSurface != null)
            {	
				strengthRatio *= targetSurface.StrengthMultiplier;				
				inaccuracyScalar *= targetSurface.InaccuracyMultiplier;
				riskyInaccuracyMultiplier = targetSurface.RiskyShotInaccuracyMultiplier;
				riskyStrengthScalar = targetSurface.RiskyShotStrengthMultiplier;
				strengthScalar *= targetSurface.PredictionArcRatio;
				aimDir.y *= targetSurface.PitchMultiplier;

                if (targetSurface.StickToSurface)
                {
                    stickToSurface = true;
                    // Putting surfaces average the surface and ball dynamic friction only when the
                    // aim is flat.
                    if (aimDir.y == 0)
                    {
						frictionForPutt = .5f * (targetSurface.Material.dynamicFriction + Ball.Collider.material.dynamicFriction);
                    }
                    aimDir.Normalize();
                }
            }
			
			float power = Mathf.Lerp(Ball.MinStrength, stickToSurface ? Ball.MaxPuttStrength : Ball.MaxStrength, strengthRatio);
			bool canRiskyShot = useRisky && !stickToSurface;
			float riskyShakiness = 1;
			float riskyCircleMagnitude = 1;
			// On the first risky frame the shake cycle is scheduled a random Min..Max seconds
			// ahead. Afterwards cycleValue is the fraction through each period, e.g. 6 s past the
			// start with a 4 s duration gives 0.5.
			if (canRiskyShot)
			{
				if (!_hadRiskyShot)
				{
					_riskyShotCycleStartTime = Time.time + UnityEngine.Random.Range(RiskyShotMinTimeAtMaxRisk, RiskyShotMaxTimeAtMaxRisk);
				}
				else if (Time.time > _riskyShotCycleStartTime)
				{
					float cycleValue = ((Time.time - _riskyShotCycleStartTime) % RiskyShotCycleDuration) / RiskyShotCycleDuration;
					riskyShakiness = RiskyShotCurve.Evaluate(cycleValue);
					riskyCircleMagnitude = RiskyShotCircleCurve.Evaluate(cycleValue);
				}

				power = Mathf.Lerp(power, power * riskyStrengthScalar, riskyRatio);
				// Keeps a minimum shake of 0.06 while in risky mode.
				_cameraShakeIntensity = Mathf.Max(.06f, riskyShakiness);
			}
			_hadRiskyShot = canRiskyShot;

			if (stickToSurface)
			{
				targetHeight = Mathf.Lerp(NearHeightPutting, FarHeightPutting, strengthRatio);
			}
			else
			{
				targetHeight = Mathf.Lerp(NearHeight, FarHeight, strengthRatio);
			}

			// Anything above 10% strength outside the cancel zone counts as a real shot.
			bool isRealShot = screenRatio > .1f && !inCancelZone;
			if (isRealShot)
			{
				_hasAimedEnough = true;
			}

			// Setup cancel arrows
			if (_wasRealShot != isRealShot)
			{
				if (OnShowCancelShotPromptChanged != null && _hasAimedEnough)
				{
					if (!isRealShot && !_passedCancelTutorial && _shownCancelTutorial)
					{
						_passedCancelTutorial = true;					
						GameData.PassedCancelTutorial = true;
						GameUI.Instance.SecondaryTutorialUI.CompleteTutorial(null);
					}

					OnShowCancelShotPromptChanged.Invoke(!isRealShot);
				}

				_wasRealShot = isRealShot;
			}
			
			Vector3 pivotAngles = transform.eulerAngles;
			float targetPitch = Mathf.Lerp(NearPitch, FarPitch, strengthRatio);
            // Pitch turns toward the target at 50 degrees per second and never exceeds MaxPitch.
            pivotAngles.x = Mathf.Min(Mathf.MoveTowardsAngle(pivotAngles.x, targetPitch, 360 * 50 * Time.deltaTime / 360), MaxPitch);
            transform.eulerAngles = pivotAngles;

			_blendCameraHeightInstantly = !_blendingFromTouch;

			// Sideways finger offset becomes a camera side shift, eased in by strength; putts get
			// none.
			float perpendicular = targetPos.x / Screen.width - _startTouch;
			perpendicular = stickToSurface ? 0 : MathHelper.MapValueOntoRangeSmooth(perpendicular, -0.5f, 0.5f, (AimArcOffset * 0.25f), AimArcOffset);

			camPos.x = iTween.FloatInterp(0, perpendicular, screenRatio, iTween.EaseType.easeInQuad);
			lookToTee = true;
			float predictFXScale = BallEndInaccuracy * inaccuracyScalar;

			// Risky arcs use the power-shot colour, and the hold timer resets whenever yaw moves
			// more than 2 degrees.
			if (canRiskyShot)
			{
                PredictionArc.startColor = PredictionArcPowerShotColor;
                PredictionArc.endColor = PredictionArcPowerShotColor;

				if (Mathf.Abs(Mathf.DeltaAngle(_lastPowerShotYaw, transform.eulerAngles.y)) > 2)
				{
					_lastPowerShotYaw = transform.eulerAngles.y;
					_timeHeldInPowerShotLocation = 0;
				}
				else
				{
					_timeHeldInPowerShotLocation += Time.deltaTime;
				}
			}
			else
			{
				// Rain widens the ring but caps it at the rain's maximum.
				if (RainObject.RainInstance != null)
				{
					predictFXScale = Mathf.Min(RainObject.RainInstance.MaxInaccuracy, predictFXScale * RainObject.RainInstance.InaccuracyScalar);
				}

				Color ringColor = Color.Lerp(Color.white, PredictionArcPowerShotColor, screenRatio);
				PredictionArc.startColor = ringColor;
				PredictionArc.endColor = ringColor;
				_timeHeldInPowerShotLocation = 0;
			}

			if (GameScene.CurrentHole != null)
			{
				predictFXScale *= GameScene.CurrentHole.InacurracyScalar;
			}

			Vector3 focusPosition;
			Vector3 impactPosition;

			// This first pass only finds landing and focus points without drawing; putts draw
			// their line here.
			if (stickToSurface)
			{
				PredictPutt(Ball.Transform.position, aimDir * power * strengthScalar, strengthRatio, frictionForPutt, out impactPosition, out focusPosition);				
			}
			else
			{
				UpdateTrajectory(Ball.Transform.position, aimDir * power * strengthScalar * 1.05f, strengthRatio, screenRatio, out impactPosition, out focusPosition, false);		
			}

			backVec.y = Ball.Transform.position.y;

			float cameraFocusRatio = 0.5f;
			if (canRiskyShot)
			{
				cameraFocusRatio = PowerShotCameraFocusRatio;
			}
			else if (stickToSurface)
			{
				cameraFocusRatio = PuttingCameraFocusRatio;
			}
			else
			{
				cameraFocusRatio = Mathf.Lerp(MinCameraFocusRatio, MaxCameraFocusRatio, strengthRatio);
			}

			// The pivot sits part way from the ball toward the focus point, at ball height.
			backVec = Vector3.Lerp(Ball.Transform.position, focusPosition, cameraFocusRatio);
			backVec.y = Ball.Transform.position.y;

			ImpactProjector.gameObject.SetActive(isRealShot && !stickToSurface);
			if (isRealShot)
			{
				Color projColor = Color.Lerp(PowerShotFocusedColor, PowerShotNormalColor, canRiskyShot ? riskyShakiness : 1);
				ImpactProjector.material.SetColor("_Color", projColor);
				ImpactProjector.transform.position = impactPosition + new Vector3(0, 10, 0);
				float startPredictFXScale = predictFXScale;
				if (canRiskyShot)
				{
					// A risky ring grows by the surface's risky inaccuracy multiplier, scaled by
					// the circle curve into 0.3..1.
					startPredictFXScale = Mathf.Lerp(predictFXScale, predictFXScale * riskyInaccuracyMultiplier * Mathf.Lerp(.3f, 1, riskyCircleMagnitude), riskyRatio);
				}
                // E.g. scale 1 with minimum 2 gives 2 * 1.5 * 1.5 = 4.5.
                ImpactProjector.orthographicSize = PredictionFXScaleMin * (startPredictFXScale + 0.5f) * 1.5f;
			}

			if (!stickToSurface)
			{
				// Risky shots wobble the direction up to ±5 degrees and the power from Perlin
				// noise, scaled by inaccuracy and shakiness. The arc is redrawn with them, and the
				// wobbled aimDir and power are what launch.
				if (canRiskyShot)
				{			
					float adjustedDiff = predictFXScale * Mathf.Lerp(predictFXScale, predictFXScale * riskyInaccuracyMultiplier, riskyRatio);
					float xOff = Mathf.PerlinNoise(239874, Time.time - _riskyShotCycleStartTime);
					float zOff = Mathf.PerlinNoise(123787, (Time.time - _riskyShotCycleStartTime) * 0.7f);

					float upperLimit = Mathf.Lerp(1.05f, 1.01f, riskyShakiness);

					float multScalar = 1;
					multScalar *= adjustedDiff;
					multScalar *= Mathf.Max(.1f, riskyShakiness);

					float multiplier = upperLimit + Mathf.Lerp(-.02f, .06f, xOff) * multScalar;
					float targetAngleOffset = Mathf.Lerp(-5, 5, zOff) * multScalar;

					aimDir = Quaternion.Euler(0, targetAngleOffset, 0) * aimDir;
					power *= multiplier;

					UpdateTrajectory(Ball.Transform.position, aimDir * power * strengthScalar, strengthRatio, screenRatio, out impactPosition, out focusPosition, isRealShot);
				}
				else
				{
					UpdateTrajectory(Ball.Transform.position, aimDir * power * strengthScalar * 1.05f, strengthRatio, screenRatio, out impactPosition, out focusPosition, isRealShot);
				}
			}

            // After 0.3 s of aiming any touch marks the aim as touch-driven, and from then on each
            // frame's power is kept in a 20-sample history.
            _aimTime += Time.deltaTime;
            if (_aimTime > 0.3f)
            {
                _aimedWithTouch |= Input.touchCount > 0;
            }

			if (_aimedWithTouch)
            {
                AimRatio ratio = new AimRatio();
                ratio.Time = Time.time;
                ratio.Ratio = power;
                _aimRatios.Enqueue(ratio);
                if (_aimRatios.Count > 20)
                {
                    _aimRatios.Dequeue();
                }
            }

			// Launch on mouse up, or in toggle-aim mode on a second PadA press or when a
			// touch-driven aim loses all touches.
			if (Input.GetMouseButtonUp(0) || (_inToggleAimMode && oldAimMode && (Input.GetButtonDown("PadA") || (_aimedWithTouch && Input.touchCount == 0))))
			{
				#region Launch ball!
				if (!inCancelZone)
				{
                    if (_aimedWithTouch)
                    {
                        // Samples older than 0.3 s are dropped and the first newer one sets the
                        // power, so the launch uses the power held about 0.3 s before release. If
                        // none is newer, the current power stands.
                        float time = 0;
                        while (_aimRatios.Count > 0)
                        {
                            AimRatio r = _aimRatios.Dequeue();
                            time = Time.time - r.Time;
                            if (time < 0.3f)
                            {
                                power = r.Ratio;
                                break;
                            }
                        }
                        
                    }

                    // Restarts the height blend from the current distance when it was not already
                    // instant.
                    if (!_blendCameraHeightInstantly)
					{
						_initCameraDist = height;
						_cameraDistLerp = 0;
					}

					if (OnShowCancelShotPromptChanged != null)
					{
						OnShowCancelShotPromptChanged.Invoke(false);
					}

					if (isRealShot)
					{
						if (!_passedShootBallTutorial)
						{							
							_passedShootBallTutorial = true;
							GameData.ShownAimTutorial = true;
							GameUI.Instance.TutorialUI.CompleteTutorial(null);
						}

						if (!_passedCancelTutorial && _shownCancelTutorial)
						{
							_passedCancelTutorial = true;					
							GameData.PassedCancelTutorial = true;
							GameUI.Instance.SecondaryTutorialUI.CompleteTutorial(null);
						}

                        _lastRiskyShotWasPerfect = canRiskyShot && riskyShakiness < .1f;

                        if (!canRiskyShot)
						{
							// Non-risky shots get random scatter scaled by the ring size, e.g.
							// scale 3 gives power ×1.05..1.2 and yaw ±7.5 degrees.
							float diffRatio = 1.05f + UnityEngine.Random.Range(0f, 0.05f) * predictFXScale;
							float rot = UnityEngine.Random.Range(-2.5f, 2.5f) * predictFXScale;
							aimDir = Quaternion.Euler(0, rot, 0) * aimDir;
							power *= diffRatio;
						}

						_wasPutt = stickToSurface;

						if (stickToSurface && RainObject.RainInstance != null)
						{
							power *= RainObject.RainInstance.PuttingStrengthScalar;
						}

						Ball.Launch(aimDir * power, strengthRatio, stickToSurface, canRiskyShot, false);
						GameScene.Instance.GameData.DoShot(strengthRatio, canRiskyShot, stickToSurface, canRiskyShot && riskyShakiness < .1f);
						_timeSinceShot = 0;
						// Only risky full shots keep the ring visible, so the post-shot fade runs
						// on it.
						if (stickToSurface || !canRiskyShot)
						{
                            ImpactProjector.gameObject.SetActive(false);
						}
					}
					else
					{
						ImpactProjector.gameObject.SetActive(false);
					}
				}
				else
				{
					if (OnShowCancelShotPromptChanged != null)
					{
						OnShowCancelShotPromptChanged.Invoke(false);
					}
					ImpactProjector.gameObject.SetActive(false);
				}
				lookToTee = false;
				#endregion

				// All aim and drag state is cleared whether the shot launched or was cancelled.
				_hasAimedEnough = false;
				_aimingBall = false;
				_draggingCamera = false;
				_blendingFromTouch = false;
				_inToggleAimMode = false;
				_rotateSpeed = Vector3.zero;

				PredictionArc.gameObject.SetActive(false);
			}
		}
		else
		{
			// Outside aiming the side shift fades at 2 units per second and the pivot point slides
			// toward the look target.
			camPos.x = Mathf.MoveTowards(camPos.x, 0, Time.deltaTime * 2);			
            backVec = Vector3.MoveTowards(backVec, LookTarget.position, Time.deltaTime * 5);
		}
		#endregion

        // Snaps the pivot while aiming or out of bounds; otherwise it blends over one second from
        // the last snapped position to backVec.
        if (lookToTee)
        {
            _targetBlendRatio = 0;
            transform.position = backVec;
        }
        else
        {
            _targetBlendRatio = Mathf.MoveTowards(_targetBlendRatio, 1, Time.deltaTime);
            Vector3 newT = transform.position;

            newT.x = iTween.FloatInterp(_oldBlendTargetPos.x, backVec.x, _targetBlendRatio, iTween.EaseType.easeInOutCubic);
            newT.y = iTween.FloatInterp(_oldBlendTargetPos.y, backVec.y, _targetBlendRatio, iTween.EaseType.easeInOutCubic);
            newT.z = iTween.FloatInterp(_oldBlendTargetPos.z, backVec.z, _targetBlendRatio, iTween.EaseType.easeInOutCubic);
            transform.position = newT;
        }

        // When the ball comes to rest in bounds, the height blend restarts from the current
        // distance.
        if (!_ballWasSleeping && Ball.IsResting() && !Ball.IsOutOfBounds())
        {
            _cameraDistLerp = 0;
            _initCameraDist = height;
        }

		// A full height blend takes about 1.33 seconds.
		_cameraDistLerp = Mathf.MoveTowards(_cameraDistLerp, 1, Time.deltaTime * .75f);
        height = _blendCameraHeightInstantly ? targetHeight : MathHelper.SmoothLerp(_initCameraDist, targetHeight, _cameraDistLerp);
        _blendCameraHeightInstantly = false;

        // Keeps the side shift in x and rescales the yz direction to the height, e.g. (x, 3, -4)
        // at height 10 becomes (x, 6, -8).
        float sideOffset = camPos.x;

		camPos.x = 0;
		camPos.Normalize();
		camPos *= height;
		camPos.x = sideOffset;
		CameraObj.transform.localPosition = camPos;

        if (Ball.IsResting())
        {
            // The ready sound plays only on the frame the marker turns from hidden to shown.
            if (!TouchProjector.gameObject.activeSelf && !_aimingBall && !Ball.IsOutOfBounds() && _passedLookFlagTutorial)
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(BallReadySound, 1f, null, 0f, null);
            }

            TouchProjector.gameObject.SetActive(_passedLookFlagTutorial && !_aimingBall && !Ball.IsOutOfBounds());
            TouchProjector.transform.position = Ball.Transform.position + new Vector3(0, 1, 0);
            // Marker size grows from 1 at NearHeight to 1.5 at MaxIdleHeight.
            TouchProjector.orthographicSize = MathHelper.MapValueOntoRange(height, NearHeight, MaxIdleHeight, 1f, 1.5f);
        }
        else
        {
            TouchProjector.gameObject.SetActive(false);
        }

        _ballWasSleeping = Ball.IsResting() && !Ball.IsOutOfBounds();
        if (lookToTee)
        {
            // Records where the last snap left the pivot, which is the origin for the next blend.
            _oldBlendTargetPos = transform.position;
        }

		_wasPaused = TimeHelper.Paused;
	}

    /// <summary>
    /// With more than one touch the first touch is used; otherwise Input.mousePosition.
    /// </summary>
    Vector3 GetMousePos()
	{
		if (Input.touchCount > 1)
		{
			return Input.GetTouch(0).position;
		}
		else
		{
			return Input.mousePosition;
		}
	}

    void PinchRecognized(TKPinchRecognizer pinch)
    {
		// Pinches are ignored during the intro.
		if (!_doneInitialCamera)
		{
			return;
		}

        // A pinch early in an aim, before a real shot was reached, cancels it and turns it into a
        // drag.
        if (_aimingBall && !_hasAimedEnough)
        {
			_blendingFromTouch = false;
			_aimingBall = false;

			if (OnShowCancelShotPromptChanged != null)
			{
				OnShowCancelShotPromptChanged.Invoke(false);
			}

			_draggingCamera = true;
			PredictionArc.gameObject.SetActive(false);
			ImpactProjector.gameObject.SetActive(false);

			_rotateSpeed = Vector3.zero;
		}

		// Pinch zoom and pan only apply while the ball rests in bounds and no aim is active.
		if (!_aimingBall && Ball.IsResting() && !Ball.IsOutOfBounds())
		{			
            if (!_isPinching)
			{
				_idleHeightAtPinchStart = _currentIdleHeight;
				_isPinching = true;
				_draggingCamera = false;
				_lastTouchPos = pinch.touchLocation();
			}

			if ( pinch.CurrentDistance > 0 )
            {
				// Height scales by start/current finger spacing, e.g. 45 with fingers twice as far
				// apart gives 22.5, within the stretch-buffer limits.
				float factor = pinch.InitialDistance / pinch.CurrentDistance;
				_currentIdleHeight = Mathf.Clamp(_idleHeightAtPinchStart * factor, NearHeight - IdleHeightStretchBuffer, MaxIdleHeight + IdleHeightStretchBuffer);
            }

			Vector2 newTouchPos = pinch.touchLocation();

			// ignore first update since it still caches position from finger up
			if (newTouchPos.SquareDistance(_lastTouchPos) > 0)
			{				
                // Pans by the world distance between the ground points under the previous and
                // current touch on the LookTest layer, so the ground follows the fingers. Terrain
                // bounds plus 5 units clamp it.
                int mask = MiscHelper.GetLayerMask("LookTest");
                Ray touchRay = CameraObj.ScreenPointToRay(newTouchPos);
                Ray lastTouchRay = CameraObj.ScreenPointToRay(_lastTouchPos);
                RaycastHit touchHit, lastTouchHit;
                if (Physics.Raycast(touchRay, out touchHit, 200, mask) && Physics.Raycast(lastTouchRay, out lastTouchHit, 200, mask))
                {
                    Vector3 newPos = LookTarget.position + lastTouchHit.point - touchHit.point;
					if (_mainTerrain != null)
					{
						Rect r = _mainTerrain.GetBounds();
						newPos.x = Mathf.Clamp(newPos.x, r.xMin - 5, r.xMax + 5);
						newPos.z = Mathf.Clamp(newPos.z, r.yMin - 5, r.yMax + 5);
					}

					LookTarget.position = newPos;
                }
                
                _lastTouchPos = newTouchPos;
			}

			// Pausing the restore and recording the pan end lets the restore later ease from here.
			_timeSinceMove = 0;
			_moveRestoreRatio = 0;
			_pinchRestoreRatio = 0;
            _oldMoveTarget = LookTarget.position;
            _idleHeightAtPinchEnd = _currentIdleHeight;
		}
    }

	Vector2 _lastTouchPos;

    void PinchCompleted(TKPinchRecognizer pinch)
    {
		// Only clears the flag; UpdateZoom then eases any over-stretched height back.
		_isPinching = false;
    }

    void UpdateZoom(bool forceUpdate)
    {
        if (forceUpdate || (Ball.IsResting() && !Ball.IsOutOfBounds()))
        {
            if (Input.mouseScrollDelta.y != 0)
            {
                // Each scroll unit changes height by 3 in the opposite direction, within the
                // stretch-buffer limits.
                _currentIdleHeight = Mathf.Clamp(_currentIdleHeight + Input.mouseScrollDelta.y * -3, NearHeight - IdleHeightStretchBuffer, MaxIdleHeight + IdleHeightStretchBuffer);
                _pinchRestoreRatio = 0;
                _idleHeightAtPinchEnd = _currentIdleHeight;
            }
            else if (!_isPinching)
            {
                // After a pinch, a height outside NearHeight..MaxIdleHeight eases back to the
                // nearer limit over one second.
                _pinchRestoreRatio = Mathf.MoveTowards(_pinchRestoreRatio, 1, Time.deltaTime);
                if (_currentIdleHeight < NearHeight)
                {
                    _currentIdleHeight = iTween.FloatInterp(_idleHeightAtPinchEnd, NearHeight, _pinchRestoreRatio, iTween.EaseType.easeInOutCubic);
                }
                else if (_currentIdleHeight > MaxIdleHeight)
                {
                    _currentIdleHeight = iTween.FloatInterp(_idleHeightAtPinchEnd, MaxIdleHeight, _pinchRestoreRatio, iTween.EaseType.easeInOutCubic);
                }
			}
        }
    }

    /// <summary>
    /// Draws a straight ground-hugging putt line and returns false with both points at the start
    /// when strength is under 0.01.
    /// </summary>
    bool PredictPutt(Vector3 initialPosition, Vector3 velocity, float strengthRatio, float friction, out Vector3 impactPosition, out Vector3 focusPosition)
    {
        impactPosition = initialPosition;
		focusPosition = impactPosition;
		if (strengthRatio < 0.01f)
		{
			return false;
		}

        PredictionArc.gameObject.SetActive(true);

        impactPosition = initialPosition;

        PredictionArc.SetVertexCount(20);
		PredictionArc.startColor = Color.white;
		PredictionArc.endColor = Color.white;
		PredictionArc.SetWidth(0.1f, 0.2f);

		int mask = MiscHelper.GetLayerMask("Floor") | MiscHelper.GetLayerMask("OutOfBounds") | MiscHelper.GetLayerMask("Water");

		// Roll distance is velocity * (1 - friction)^2 * strength * 0.9, e.g. friction 0.5 and
		// strength 1 gives 0.225 × velocity.
		impactPosition += velocity * MathHelper.Square(Mathf.Clamp01((1 - friction))) * strengthRatio * .9f;
        RaycastHit hit;
        // The end point drops onto the ground from 10 units above, within 20 units.
        if (Physics.Raycast(impactPosition + new Vector3(0, 10, 0), Vector3.down, out hit, 20, mask))
        {
            impactPosition = hit.point;
        }

        float add = 0;
        float addStep = 0.05f;
        // Twenty points at fractions 0, 0.05 … 0.95 of the line, each lifted 0.1 above the ground
        // hit.
        for (int i = 0; i < 20; i++)
        {
            Vector3 p = Vector3.Lerp(initialPosition, impactPosition, add);
            if (Physics.Raycast(p + new Vector3(0, 10, 0), Vector3.down, out hit, 20, mask))
            {
                p = hit.point + new Vector3(0, 0.1f, 0);
            }

            PredictionArc.SetPosition(i, p);

            add += addStep;
        }

        ArcLineShadowProjector.gameObject.SetActive(false);

		focusPosition = impactPosition;

		return true;
    }

    /// <summary>
    /// Steps the flight with gravity, drag and wind. It returns whether a floor, out-of-bounds,
    /// water or reflect layer was hit, and optionally draws the first 24 points.
    /// </summary>
    bool UpdateTrajectory(Vector3 initialPosition, Vector3 velocity, float strengthRatio, float screenRatio, out Vector3 impactPosition, out Vector3 focusPosition, bool showArc)
    {
        Vector3 gravity = Physics.gravity;
		focusPosition = impactPosition = initialPosition;

        PredictionArc.gameObject.SetActive(showArc);
        bool wantsArcShadow = showArc;
        if (showArc)
        {
            PredictionArc.SetVertexCount(24);
        }

        float drag = Ball.RigidBody.drag;
        Vector3 currentPos = initialPosition;

		float currentStrength = velocity.magnitude;

		Vector3 currentVelocity = velocity;
		// Each step lasts 1.5 / speed seconds, shortened to 15% at zero strength, e.g. speed 30 at
		// full strength gives 0.05 s over 40 steps.
		float step = currentStrength != 0 ? (1.5f / currentStrength) : 0;
		step *= Mathf.Lerp(.15f, 1, strengthRatio);
        int mask = MiscHelper.GetLayerMask("Floor") | MiscHelper.GetLayerMask("OutOfBounds") | MiscHelper.GetLayerMask("Water") | MiscHelper.GetLayerMask("ReflectOnly");
        bool hasHitFloor = false;

		// Half-g*dt² term added each step so the position matches constant acceleration within the
		// step.
		Vector3 firstHalfGrav = new Vector3(0, (0.5f * gravity.y) * step * step, 0);

		bool hasFoundFocus = false;
		
		WindObject wind = WindObject.WindInstance;
		Vector3 origWind = wind != null ? wind.GetWindStrength(showArc) : Vector3.zero;		

        for (int i = 0; i < 40; i++)
        {
			if (showArc && i < 24)
			{
				PredictionArc.SetPosition(i, currentPos);
			}

			if (wind != null)
			{
				float heightAboveStart = Mathf.Max(0, currentPos.y - initialPosition.y);
				currentVelocity += wind.GetResolvedWind(origWind, heightAboveStart, step);
			}

			Vector3 newPosition = currentPos + currentVelocity * step + firstHalfGrav;

			Vector3 lineVec = newPosition - currentPos;
			RaycastHit hit;
			// The first hit fixes the impact point 0.1 above the surface and fills the remaining
			// arc points with the current point.
			if (!hasHitFloor && Physics.Raycast(currentPos, lineVec.normalized, out hit, lineVec.magnitude, mask))
			{
				hasHitFloor = true;
				impactPosition = hit.point + new Vector3(0, 0.1f, 0);
				if (showArc)
				{
					for (int j = i + 1; j < 24; j++)
					{
						PredictionArc.SetPosition(j, currentPos);
					}
				}
				showArc = false;
			}

			// Focus is where the path first drops back to launch height, interpolated within the
			// step.
			if (!hasFoundFocus && newPosition.y <= initialPosition.y)
			{
				hasFoundFocus = true;

				float crossingFraction = Mathf.InverseLerp(currentPos.y, newPosition.y, initialPosition.y);
				focusPosition = Vector3.Lerp(currentPos, newPosition, crossingFraction);
			}

			currentPos = newPosition;
			currentVelocity += gravity * step;
			// Drag removes drag*step of the velocity each step, never below zero.
			currentVelocity *= Mathf.Clamp01(1 - drag * step);
        }

		// Without a hit or a descent, the last simulated point is used.
		if (!hasHitFloor)
		{
			impactPosition = currentPos;
		}

		if (!hasFoundFocus)
		{
			focusPosition = currentPos;
		}

        if (wantsArcShadow)
        {
            // The shadow's parent is placed at the launch point at its own height, faces the flat
            // landing direction, and is scaled to half the flat distance.
            float diff = impactPosition.DistanceXZ(initialPosition) * .50f;

            Vector3 forward = impactPosition - initialPosition;
            forward.y = 0;

            Vector3 shadowPivotPos = initialPosition;
            shadowPivotPos.y = ArcLineShadowProjector.transform.parent.position.y;

            ArcLineShadowProjector.transform.parent.position = shadowPivotPos;
            ArcLineShadowProjector.transform.parent.forward = forward.normalized;

            ArcLineShadowProjector.transform.parent.localScale = new Vector3(diff, diff, diff);
            ArcLineShadowProjector.orthographicSize = diff;
        }

         ArcLineShadowProjector.gameObject.SetActive(wantsArcShadow && _canShowArcShadow);

		return hasHitFloor;
    }

    /// <summary>
    /// Only one shake runs at a time. It jitters the camera's local angles toward random offsets
    /// until intensity, decaying by _cameraShakeDecay per second, reaches zero, then restores the
    /// starting angles.
    /// </summary>
    IEnumerator ProcessCameraShake()
    {
        if (!_isCameraShakeActive)
        {
            _isCameraShakeActive = true;
            Vector3 originalCameraAngles = CameraObj.transform.localEulerAngles;

            while (_cameraShakeIntensity > 0)
            {
                Vector3 shakeAngles = new Vector3(originalCameraAngles.x + UnityEngine.Random.Range(-_cameraShakeIntensity, _cameraShakeIntensity) * .5f,
                    originalCameraAngles.y + UnityEngine.Random.Range(-_cameraShakeIntensity, _cameraShakeIntensity) * .2f, originalCameraAngles.z);
                shakeAngles.x = Mathf.MoveTowardsAngle(CameraObj.transform.localEulerAngles.x, shakeAngles.x, Time.deltaTime * .5f * 10);
                shakeAngles.y = Mathf.MoveTowardsAngle(CameraObj.transform.localEulerAngles.y, shakeAngles.y, Time.deltaTime * .2f * 10);
                CameraObj.transform.localEulerAngles = shakeAngles;
                _cameraShakeIntensity -= _cameraShakeDecay * Time.deltaTime;
                yield return null;
            }

            CameraObj.transform.localEulerAngles = originalCameraAngles;
            _isCameraShakeActive = false;
        }
    }

	/// <summary>
	/// The look tutorials chain vertical, horizontal, flag, aim ball, then shoot ball; each
	/// callback marks its step and shows the next.
	/// </summary>
	void OnLookVertTutorialFinished()
	{
		_passedLookVertTutorial = true;
		_totalTutorialCamAnglesMoved = 0;
		GameUI.Instance.TutorialUI.ShowTutorial(GameScene.Instance.GameData.GetTutorial(TutorialData.TutorialType.CameraLookHoriz));
	}
	
	void OnLookHorizTutorialFinished()
	{
		_passedLookHorizTutorial = true;
		_passedFreeLookTutorial = true;		
		GameUI.Instance.TutorialUI.ShowTutorial(GameScene.Instance.GameData.GetTutorial(TutorialData.TutorialType.CameraLookFlag));
	}

	void OnLookFlagTutorialFinished()
	{
		_passedLookFlagTutorial = true;
		GameUI.Instance.TutorialUI.ShowTutorial(GameScene.Instance.GameData.GetTutorial(TutorialData.TutorialType.AimBall));
	}

	void OnAimTutorialFinished()
	{
		_passedAimBallTutorial = true;
		// If the shot already left and no aim is active, the aim tutorial is stored as done
		// instead of showing the shoot step.
		if (!_aimingBall && !Ball.IsResting())
		{
			GameData.ShownAimTutorial = true;
		}
		else
		{
			GameUI.Instance.TutorialUI.ShowTutorial(GameScene.Instance.GameData.GetTutorial(TutorialData.TutorialType.ShootBall));
		}
	}

	void OnAimToggleTutorial1Finished()
	{
		GameUI.Instance.TutorialUI.ShowTutorial(GameScene.Instance.GameData.GetTutorial(TutorialData.TutorialType.AimBall2));
	}

	void OnResetMap()
	{
		// Returns to the start view and cancels any aim or drag.
		transform.eulerAngles = OriginalLookAngles;

		if (OnShowCancelShotPromptChanged != null)
		{
			OnShowCancelShotPromptChanged.Invoke(false);
		}

		_hasAimedEnough = false;
		_aimingBall = false;
		_draggingCamera = false;
		_blendingFromTouch = false;
		_inToggleAimMode = false;
		_rotateSpeed = Vector3.zero;

		PredictionArc.gameObject.SetActive(false);
		ImpactProjector.gameObject.SetActive(false);

		// Queues the risky-shot tutorial for later once the aim tutorial is done.
		if (!_shownRiskyTutorial && GameData.ShownAimTutorial)
		{
			_showRiskyTutorial = true;
		}
	}

	IEnumerator ShowReplay()
	{
		ReplayActive = true;
		// Waits one frame first.
		yield return null;

		// Replays the opponent's recorded shots for the current hole one by one, waiting out the
		// intro and pauses.
		MatchData.MatchPlayerData data = Multiplayer.CurrentMatch.PlayerData[Multiplayer.CurrentMatch.OpponentPlayerIdx];		

		int shot = 0;
		TerrainBlock[] tbs = FindObjectsOfType<TerrainBlock>();
		Terrain terrain = tbs.Length > 0 ? tbs[0].GetComponentInParent<Terrain>() : null;
		while (shot < data.Turns[GameScene.HoleIndex].Shots.Count && !SkipReplay)
		{
			if (_inCameraSpline || TimeHelper.Paused || !_doneInitialCamera)
			{				
				yield return null;
				continue;
			}

			MatchData.ShotData sd = data.Turns[GameScene.HoleIndex].Shots[shot];

			// The ball is placed slightly above the recorded spot and held there for 2 seconds.
			Ball.MovePosition(sd.BallPos.ToVector3() + new Vector3(0, .015f, 0));
			GameTimer timer = new GameTimer(2);
			while (!timer.Expired && !SkipReplay)
			{
				yield return null;
			}

			// Sets the recorded terrain tile on the ball so surface rules match the original shot.
			if (terrain != null)
            {
                int tileIndex = sd.TileIndex;
                for (int i = 0; i < tbs.Length; i++)
                {
					if (tbs[i].TileIndex == tileIndex)
					{
						Ball.OverrideCurrentBlock(tbs[i]);
						break;
					}
                }
            }

			Ball.MovePosition(sd.BallPos.ToVector3() + new Vector3(0, .015f, 0));

			Ball.SetReplayShotData(sd);
			// The shot is launched again with its recorded velocity and flags, then the replay
			// waits until the ball stops, holes or leaves bounds, plus 1 second.
			Ball.Launch(sd.Velocity.ToVector3(), sd.ActualStrength(), sd.IsPutting(), sd.IsRisky(), true);

			while (!Ball.IsResting() && !Ball.GotHole && !Ball.IsOutOfBounds() && !SkipReplay)
			{
				yield return null;
			}

			timer = new GameTimer(1);
			while (!timer.Expired && !SkipReplay)
			{
				yield return null;
			}

			++shot;
		}

		// Applies the opponent's recorded score to the first non-secret hole and fires the
		// hole-won event once.
		GolfHole[] holes = FindObjectsOfType<GolfHole>();
		foreach (GolfHole h in holes)
        {
            if (h.SecretHole == null)
            {
				GameScene.SetCurrentScore(data.Turns[GameScene.HoleIndex].Score);
				data.Player.ChampionshipScores[GameScene.HoleIndex] = GameScene.CurrentScore;

				if (GameScene.OnHoleWon != null)
				{
                    GameScene.OnHoleWon(h, null);
				}
                break;
            }
        }

		SkipReplay = false;
		ReplayActive = false;
	}

	public MonoBehaviour Antialiasing;
	float _lastVertAxis;
}
