// Stand-in for UnityEngine.UI.Shadow (Unity engine): a text shadow effect; only switched on and off.
namespace UnityEngine.UI
{
    public class Shadow : MonoBehaviour
    {
    }
}
