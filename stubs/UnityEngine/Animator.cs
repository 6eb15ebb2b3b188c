// Stand-in for UnityEngine.Animator (Unity engine): plays nothing; parameters that are set are not kept.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value)
        {
        }
    }
}
