/*
 * Lobby menus. LobbyGarage reports itself as Garage through GetMenuType.
 */
namespace Common
{
    public enum LobbyMenuType
    {
        None,
        Garage,
        Studio,
        Delivery,
        VehicleShop
    }
}
