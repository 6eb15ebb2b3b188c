// Stand-in for UnityEngine.HideInInspector (Unity engine): an editor-only marker on fields.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
