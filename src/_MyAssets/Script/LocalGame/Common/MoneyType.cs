/*
 * The two currencies, Like and Star. Like is zero, the default.
 */
namespace Common
{
    public enum MoneyType
    {
        Like,
        Star
    }
}
