// Stand-in for UnityEngine.PropertyAttribute (Unity engine): base of the inspector attributes on fields.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
        protected PropertyAttribute()
        {
        }
    }
}
