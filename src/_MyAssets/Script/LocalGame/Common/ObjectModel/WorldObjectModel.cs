/*
 * One placed prefab with its name and transform, defaulting to no rotation and unit scale.
 */
using UnityEngine;

namespace Common.ObjectModel
{
    public class WorldObjectModel
    {
        public string PrefabName;
        public Vector3 Position;
        public Quaternion Rotation = Quaternion.identity;
        public Vector3 Scale = Vector3.one;
    }
}
