// Stand-in for the standard assets' screen-space ambient occlusion effect
// (UnityStandardAssets.ImageEffects). Drawing is not rebuilt, so the component only holds its
// enabled state, which is all the project sets.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class ScreenSpaceAmbientOcclusion : MonoBehaviour
    {
    }
}
