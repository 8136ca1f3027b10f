/*
 * A WorldObjectModel subclass that adds nothing and marks a vehicle.
 */
namespace Common.ObjectModel
{
    public class VehicleModel : WorldObjectModel
    {
    }
}
