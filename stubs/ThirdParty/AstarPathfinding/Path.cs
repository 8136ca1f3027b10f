// Stand-in for A* Pathfinding Project's Path: the computed points, error flag and claims (no pooling here).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class Path
    {
        public bool error;
        public List<Vector3> vectorPath = new List<Vector3>();
        private readonly List<object> _claimers = new List<object>();

        public void Claim(object o)
        {
            _claimers.Add(o);
        }

        public void Release(object o, bool silent = false)
        {
            _claimers.Remove(o);
        }

        public IEnumerator WaitForPath()
        {
            // Paths are complete when Seeker.StartPath returns.
            yield break;
        }
    }
}
