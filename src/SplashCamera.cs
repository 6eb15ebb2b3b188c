/*
 * Spins the object about its local Y axis at a speed that ramps up from zero. At the same time it
 * eases the camera's field of view from its starting value toward a target chosen by screen
 * orientation.
 */
using UnityEngine;

public class SplashCamera : MonoBehaviour {

    public Camera Camera;

    public float OrbitSpeed = 1f;
    public float OrbitRampUpTime = 2f;

    public float TargetFOV = 50f;
    public float TargetFOVPortrait = 55f;

    public float FOVSpeed = .5f;

    private float _startFov;
    private float _fovT = 0;
    private float _orbitSpeed = 0;

	// Use this for initialization
	void Start () {
        _startFov = Camera.fieldOfView;
	}
	
	// Update is called once per frame
    void Update() {

        bool isPortrait = Screen.width < Screen.height;

        // The step of OrbitSpeed / OrbitRampUpTime per second reaches full speed in
        // OrbitRampUpTime seconds; 1 and 2 give 0.5 per second, so full speed comes after 2 s.
        _orbitSpeed = Mathf.MoveTowards(_orbitSpeed, OrbitSpeed, Time.deltaTime * OrbitSpeed / OrbitRampUpTime);


        Vector3 rot = transform.localEulerAngles;
        rot.y += _orbitSpeed * Time.deltaTime;
        transform.localEulerAngles = rot;

        _fovT = Mathf.MoveTowards(_fovT, 1f, Time.deltaTime * FOVSpeed);
        // Orientation is checked every frame, so turning the screen changes the target mid-ease.
        Camera.fieldOfView = iTween.FloatInterp(_startFov, isPortrait ? TargetFOVPortrait : TargetFOV, _fovT, iTween.EaseType.easeInOutCubic);
	}
}
