/*
 * Roles a citizen can have, from the player to police.
 */
namespace Common
{
    public enum ECitizenType
    {
        Player,
        PeacefulCitizen,
        HostileCitizen,
        Police
    }
}
