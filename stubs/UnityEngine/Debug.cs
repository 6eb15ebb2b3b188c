// Stand-in for UnityEngine.Debug (Unity engine): the console log, written to standard error only when UNITY_LOG is set.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly bool Enabled = Environment.GetEnvironmentVariable("UNITY_LOG") != null;

        public static void Log(object message)
        {
            if (Enabled) Console.Error.WriteLine(message);
        }
    }
}
