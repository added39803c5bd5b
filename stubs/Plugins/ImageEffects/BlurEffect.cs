// Stand-in for the standard image effects' blur component (BlurEffect, global namespace), which
// the roam camera carries to blur its edges. Drawing is not rebuilt, so the component only holds
// its enabled state, which is all the project sets.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
}
