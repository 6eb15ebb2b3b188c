// Stand-in for UnityEngine.WaitForSecondsRealtime (Unity engine): a coroutine wait in unscaled time.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float time;

        public WaitForSecondsRealtime(float time)
        {
            this.time = time;
        }
    }
}
