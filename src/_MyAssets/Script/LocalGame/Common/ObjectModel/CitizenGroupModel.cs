/*
 * Data for one citizen spawn group: a centre, a type name, an area whose shape decides which size
 * fields apply, a capacity, and its citizen list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Common.ObjectModel
{
    public class CitizenGroupModel
    {
        public Vector3 Position;
        public string CitizenType;
        public CitizenAreaType CitizenAreaType;
        // Circle 영역
        public float CitizenRadius;
        // Box 영역
        public float CitizenXSize;
        public float CitizenZSize;
        public int CitizenCapacity;
        public List<CitizenModel> Citizens = new List<CitizenModel>();
    }
}
