// Stand-in for A* Pathfinding Project's Seeker: with no graph to search, a path is the straight line from start to end, handed to the callback at once.
using UnityEngine;

namespace Pathfinding
{
    public class Seeker : MonoBehaviour
    {
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            ABPath path = new ABPath();
            path.vectorPath.Add(start);
            path.vectorPath.Add(end);
            if (callback != null)
            {
                callback(path);
            }
            return path;
        }
    }
}
