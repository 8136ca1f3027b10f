/*
 * Layout data for a fence group: position, prefab, counts across and down, which sides are on (all
 * by default), activation test points and pieces per direction.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Common.ObjectModel
{
    public class FenceGroupModel
    {
        public Vector3 Position;
        public string PrefabName;
        public int HorizontalCount;
        public int VerticalCount;
        public bool East = true;
        public bool West = true;
        public bool South = true;
        public bool North = true;
        /// <summary>
        /// Both break limits default to infinity, at which Unity joints never break.
        /// </summary>
        public float BreakForce = float.PositiveInfinity;
        public float BreakTorque = float.PositiveInfinity;
        public List<FenceGroupController.ActivateInfo> ActivateTestPoints = new List<FenceGroupController.ActivateInfo>();
        public List<FenceDirectionModel> Directions = new List<FenceDirectionModel>();
    }
}
