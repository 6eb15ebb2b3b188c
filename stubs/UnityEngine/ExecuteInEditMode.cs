// Stand-in for UnityEngine.ExecuteInEditMode (Unity engine): an editor-only marker; nothing reads it at run time.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
