// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): a loaded scene, known by its name.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string _name;

        internal Scene(string name)
        {
            _name = name;
        }

        public string name { get { return _name; } }
    }
}
