namespace Common
{
    public enum ItemType
    {
        Like,
        Star,
        Viewer
    }
}
