/*
 * Ground surface kinds. None, value zero, is also the default.
 */
namespace Common
{
    public enum FloorType
    {
        None,
        Road,
        Desert,
        Grassland
    }
}
