// Stand-in for UnityEngine.AsyncOperation (Unity engine): the handle of a scene load, which the scripts ignore.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal AsyncOperation()
        {
        }
    }
}
