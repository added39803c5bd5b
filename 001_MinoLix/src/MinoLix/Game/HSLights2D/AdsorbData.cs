/*
 * Holds snapping input for 2D lights: the candidate nearby positions, the target position and
 * whether a press is active.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game.HSLights2D
{
    public struct AdsorbData
    {
        public List<Vector3> NearlyPositions;
        public Vector3 TargetPosition;
        public bool IsPress;
    }
}
