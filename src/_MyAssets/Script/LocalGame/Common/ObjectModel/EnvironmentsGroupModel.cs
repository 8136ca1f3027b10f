using System.Collections.Generic;
using UnityEngine;

namespace Common.ObjectModel
{
    /// <summary>
    /// Layout data for a group of one prefab: rows, count per row, spacing, a shared rotation, a
    /// floor flag, and break limits that default to positive infinity.
    /// </summary>
    public class EnvironmentsGroupModel
    {
        public Vector3 Position;
        public string PrefabName;
        public Quaternion Rotation = Quaternion.identity;
        public int Rows;
        public int CountPerRow;
        public float HorizontalSpace;
        public float VerticalSpace;
        public bool AttachFloor;
        public float BreakForce = float.PositiveInfinity;
        public float BreakTorque = float.PositiveInfinity;
        public List<WorldObjectModel> Environments = new List<WorldObjectModel>();
    }
}
