/*
 * Placement data for one citizen: its pose, and whether and how far it walks.
 */
using UnityEngine;

namespace Common.ObjectModel
{
    public class CitizenModel
    {
        public Vector3 Position;
        public Quaternion Rotation = Quaternion.identity;
        public bool CanWalk;
        public float WalkRadius;
    }
}
