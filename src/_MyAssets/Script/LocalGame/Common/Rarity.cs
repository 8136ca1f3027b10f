/*
 * Rarity tiers 1 to 5, with None as 0 for unranked data.
 */
namespace Common
{
    public enum Rarity
    {
        None = 0,
        Common = 1,
        Rare = 2,
        Epic = 3,
        Legendary = 4,
        Myth = 5
    }
}
