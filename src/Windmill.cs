/*
 * Alternates a windmill between idle and spin phases of random length, easing its speed toward a
 * random target or down to zero and rotating SpinTarget about SpinAxis each frame. A loop sound
 * plays while the speed exceeds MinSpeedForLoopSound. Below that speed, a creak plays each time
 * the accumulated turn passes DegreesTurnedForCreak.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Windmill : MonoBehaviour
{
	public Vector3 SpinAxis = new Vector3 (1f, 0f, 0f); // this will be rotated around to affect the whole windmill

	public float MinSpinAngleSpeed = 50f;
	public float MaxSpinAngleSpeed = 100f;
	public float MinDelay = 5f;
	public float MaxDelay = 20f;
	public float MinSpinDuration = 3f;
	public float MaxSpinDuration = 10f;

	public float AccelRate = 50f;
	public float DecelRate = 30f;

	private bool _isSpinning = false;
	private float _timeInSpinPhase = 0f;
	private float _spinPhaseDuration = 0f;
	private float _spinSpeed = 0f;


	public Transform SpinTarget;
	private float _spinSpeedTarget = 0f;

	[SoundGroupAttribute]
	public string CreakSound;

	[SoundGroupAttribute]
	public string SpinLoopSound;

	public float DegreesTurnedForCreak = 180f;
	public float MinSpeedForLoopSound = 90f;

	private float _degreesSinceLastSound;
	private SoundGroupVariation _loopSound;



	private void OnEnable()
	{
		// calculate duration for first run
		CalculateSpinPhaseDuration();
	}

	private void OnDestroy()
	{
		// Stops a loop that is still playing so it does not outlive the windmill.
		if( _loopSound != null && _loopSound.IsPlaying )
		{
			_loopSound.Stop();
			_loopSound = null;
		}
	}

	private void CalculateSpinPhaseDuration()
	{
		// The length depends on the phase just entered, so this call must come after the
		// _isSpinning flip in Update.
		_spinPhaseDuration = _isSpinning ? Random.Range( MinSpinDuration, MaxSpinDuration ) : Random.Range( MinDelay, MaxDelay );
	}

	private void Update()
	{
		_timeInSpinPhase += Time.deltaTime;

		if( _timeInSpinPhase > _spinPhaseDuration )
		{
			_isSpinning = !_isSpinning;
			_timeInSpinPhase = 0f;
			CalculateSpinPhaseDuration();

			if( _isSpinning )
			{
				_spinSpeedTarget = Random.Range( MinSpinAngleSpeed, MaxSpinAngleSpeed );
			}
		}

		if( _isSpinning )
		{
			// MoveTowards limits the change to AccelRate degrees per second, per second.
			_spinSpeed = Mathf.MoveTowards( _spinSpeed, _spinSpeedTarget, AccelRate * Time.deltaTime );
		}
		else
		{
			_spinSpeed = Mathf.MoveTowards( _spinSpeed, 0f, DecelRate * Time.deltaTime );
		}

		// The Euler angle is SpinAxis times degrees per second times deltaTime; for example, a
		// speed of 60 with deltaTime 0.02 turns 1.2 degrees about x.
		SpinTarget.localRotation = SpinTarget.localRotation * Quaternion.Euler( SpinAxis * _spinSpeed * Time.deltaTime );

		_degreesSinceLastSound += _spinSpeed * Time.deltaTime;

		if( _spinSpeed > MinSpeedForLoopSound )
		{
			// Resetting the counter while the loop plays keeps a creak from firing the moment the
			// speed drops.
			_degreesSinceLastSound = 0f;

			// start spin loop sound if none is playing
			if( !string.IsNullOrEmpty( SpinLoopSound ) && ( _loopSound == null || !_loopSound.IsPlaying ) )
			{
				PlaySoundResult result = MasterAudio.PlaySound3DAtTransform( SpinLoopSound, transform );
				_loopSound = result.ActingVariation;
			}
		}
		else
		{
			// stop spin loop sound if playing
			if( _loopSound != null && _loopSound.IsPlaying )
			{
				_loopSound.Stop();
				_loopSound = null;
			}


			if( _degreesSinceLastSound > DegreesTurnedForCreak )
			{
				MasterAudio.PlaySound3DAndForget( CreakSound, transform );
				_degreesSinceLastSound = 0f;
			}
		}
	}
}
