// Stand-in for DepthOfField (Unity Standard Assets image effect): draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class DepthOfField : MonoBehaviour
    {
    }
}
