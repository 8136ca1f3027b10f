// Stand-in for the ad network's banner: only whether the banner is showing.
namespace Ads
{
    public static class BannerAd
    {
        public static bool Visible { get; private set; }

        public static void Show()
        {
            Visible = true;
        }

        public static void Hide()
        {
            Visible = false;
        }
    }
}
