/*
 * An empty value type that holds no data.
 */
namespace Common
{
    public struct DefenceBuffInfo
    {
    }
}
