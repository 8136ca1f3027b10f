// Stand-in for A* Pathfinding Project's OnPathDelegate: the callback a Seeker calls with a finished path.
namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);
}
