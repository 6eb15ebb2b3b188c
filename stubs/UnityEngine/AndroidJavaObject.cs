// Stand-in for UnityEngine.AndroidJavaObject (Unity engine): a plain stand-in of the Java bridge that answers the few Android calls the game makes.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string _className;

        internal AndroidJavaObject(string className)
        {
            _className = className;
        }

        // UnityPlayer.currentActivity is the game's activity.
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (_className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity"
                && typeof(FieldType) == typeof(AndroidJavaObject))
            {
                return (FieldType)(object)new AndroidJavaObject("android.app.Activity");
            }
            // Any other field throws NotSupportedException in this stub, unlike Unity, which looks
            // the field up on the Java class.
            throw new NotSupportedException("No static field " + fieldName + " on " + _className + " in this stand-in.");
        }

        // Activity.getContentResolver() gives the device's content resolver.
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            if (_className == "android.app.Activity" && methodName == "getContentResolver"
                && typeof(ReturnType) == typeof(AndroidJavaObject))
            {
                return (ReturnType)(object)new AndroidJavaObject("android.content.ContentResolver");
            }
            throw new NotSupportedException("No method " + methodName + " on " + _className + " in this stand-in.");
        }

        // Settings$System.getInt(resolver, "accelerometer_rotation") reads the device's auto-rotate
        // setting, AndroidJavaClass.AutoRotateSetting.
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            if (_className == "android.provider.Settings$System" && methodName == "getInt"
                && args.Length == 2 && args[0] is AndroidJavaObject && args[1] as string == "accelerometer_rotation"
                && typeof(ReturnType) == typeof(int))
            {
                return (ReturnType)(object)AndroidJavaClass.AutoRotateSetting;
            }
            throw new NotSupportedException("No static method " + methodName + " on " + _className + " in this stand-in.");
        }

        /// <summary>
        /// This stub releases nothing, unlike Unity, where Dispose frees the Java object reference
        /// the wrapper holds.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
