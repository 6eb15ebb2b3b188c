// Stand-in for UnityEngine.MonoBehaviour (Unity engine): base of scripts; gets the engine's messages and runs coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool onEnabled;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool startQueued;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        // Runs at once up to the first yield; Engine.Frame steps it after Update. Returns null on
        // an inactive object, where Unity refuses to start it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null || gameObject.isAsset || !gameObject.activeInHierarchy) return null;
            Coroutine co = new Coroutine(routine);
            coroutines.Add(co);
            co.Step();
            if (co.done) coroutines.Remove(co);
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in coroutines) co.done = true;
            coroutines.Clear();
        }
    }
}
