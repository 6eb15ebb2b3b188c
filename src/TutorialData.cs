/*
 * A ScriptableObject asset for one tutorial step: its type, message text with separate Apple TV
 * and controller variants, guide animation settings, vertical position scales for each input mode
 * and text alignment.
 */
using UnityEngine;

public class TutorialData : ScriptableObject {

    public TutorialType Type;

    [Multiline]
    public string Text;

    [Multiline]
    public string AppleTVText;

    [Multiline]
    public string ControllerText;

    public bool ShowGuide = false;
    public string GuideAnimTrigger;

        public enum TutorialType {
            CameraLookVert,
            CameraLookHoriz,
            CameraLookFlag,
            AimBall,
            ShootBall,
            RiskyShot,
            AimBall2,
            CancelShot
        }

    public float PositionScaleY = 1f;
    public float PositionScaleYController = 1f;
    public float PositionScaleYTVOS = 1f;

    public bool LeftAlign = true;

}
