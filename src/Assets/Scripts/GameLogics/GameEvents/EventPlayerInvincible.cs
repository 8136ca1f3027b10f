/// <summary>
/// Event flag telling listeners whether the player is invincible now.
/// </summary>
public class EvntPlayerInvincible : GameEvent
{
    public bool Invincible = false;
}
