// Stand-in for BlurOptimized (Unity Standard Assets image effect): holds its settings; draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public float blurSize = 3.0f;
    }
}
