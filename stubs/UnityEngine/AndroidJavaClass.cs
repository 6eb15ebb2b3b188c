// Stand-in for UnityEngine.AndroidJavaClass (Unity engine): a Java class reached through the stand-in bridge.
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        // The device's "accelerometer_rotation" system setting: 1 when auto-rotate is on.
        public static int AutoRotateSetting { get; set; } = 1;

        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
