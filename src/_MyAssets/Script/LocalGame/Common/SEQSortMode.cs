/*
 * Two sort modes for a list: by set or by category.
 */
namespace Common
{
    public enum SEQSortMode
    {
        Set,
        Category
    }
}
