// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine, stepped once a frame by Engine.Frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        // A yielded IEnumerator runs nested, on top of the one that yielded it.
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        int frame;
        Coroutine waitFor;
        float until = float.NegativeInfinity;
        bool realtime;

        internal Coroutine(IEnumerator routine)
        {
            stack.Push(routine);
        }

        // Not before the frame after its last yield, and not while its wait lasts.
        internal bool Ready()
        {
            if (done || frame >= Engine.frameCount) return false;
            if (waitFor != null && !waitFor.done) return false;
            return (realtime ? Time.realtimeSinceStartup : Time.time) >= until;
        }

        // Runs to the next yield. null and any other value wait one frame.
        internal void Step()
        {
            waitFor = null;
            until = float.NegativeInfinity;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch
                {
                    done = true;
                    throw;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object value = top.Current;
                if (value is IEnumerator)
                {
                    stack.Push((IEnumerator)value);
                    continue;
                }
                Coroutine other = value as Coroutine;
                if (other != null)
                {
                    if (other.done) continue;
                    waitFor = other;
                }
                else if (value is WaitForSeconds)
                {
                    until = Time.time + ((WaitForSeconds)value).seconds;
                    realtime = false;
                }
                else if (value is WaitForSecondsRealtime)
                {
                    until = Time.realtimeSinceStartup + ((WaitForSecondsRealtime)value).time;
                    realtime = true;
                }
                frame = Engine.frameCount;
                return;
            }
        }
    }
}
