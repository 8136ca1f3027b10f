/*
 * Kinds of city objects, each named with a Common, Desert or Junkyard prefix.
 */
namespace Common
{
    public enum CityObjectType
    {
        Common_Tree,
        Common_Wall,
        Common_Explosive_Prop,
        Desert_Bone,
        Desert_Pot,
        Junkyard_BrokenCar,
        Junkyard_CarStack,
        Junkyard_TireStack
    }
}
