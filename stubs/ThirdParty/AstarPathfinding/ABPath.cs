// Stand-in for A* Pathfinding Project's ABPath: a path from one point to another.
namespace Pathfinding
{
    public class ABPath : Path
    {
    }
}
