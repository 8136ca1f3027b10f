/*
 * Shape of a citizen area, either a circle or a box.
 */
namespace Common.ObjectModel
{
    public enum CitizenAreaType
    {
        Circle,
        Box
    }
}
