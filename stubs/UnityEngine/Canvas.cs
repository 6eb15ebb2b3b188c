// Stand-in for UnityEngine.Canvas (Unity engine): marks the root of a UI hierarchy.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }
}
