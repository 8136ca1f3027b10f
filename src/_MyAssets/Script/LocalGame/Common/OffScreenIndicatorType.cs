/*
 * Off-screen indicator kinds, Like or Star, the same names as MoneyType.
 */
namespace Common
{
    public enum OffScreenIndicatorType
    {
        Like,
        Star
    }
}
