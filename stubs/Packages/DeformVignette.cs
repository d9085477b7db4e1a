// Stand-in for a camera post effect (vignette): it only holds its setting; nothing is drawn here.
using UnityEngine;

namespace Xophiix
{
    /// <summary>Vignette post effect on the effect camera.</summary>
    public class DeformVignette : MonoBehaviour
    {
        public Vector4 vignetteCenterRadius;
    }
}
