/*
 * Keys for lifetime statistics: game count, total play time and mileage.
 */
namespace Common
{
    public enum GameStatisticType
    {
        TotalGameCount,
        TotalGameTime,
        TotalMileage
    }
}
