/*
 * Equipment categories; ActivateSEQ replaces the active item of a category, keeping one per
 * category.
 */
namespace Common
{
    public enum StudioEquipmentType
    {
        None = 0,
        Material = 1,
        Cabinet = 2,
        Camera = 3,
        Chair = 4,
        Desk = 5,
        Light = 6,
        MIC = 7,
        Monitor = 8,
        PC = 9,
        Speaker = 10
    }
}
