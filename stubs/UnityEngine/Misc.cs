// Stand-in for Unity (not the engine): UnityEngine.Assertions, UnityEngine.Analytics and the Standard Assets BlurOptimized image effect.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : UnityEngine.MonoBehaviour
    {
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, System.Collections.Generic.IDictionary<string, object> eventData)
        {
            return AnalyticsResult.Ok;
        }
    }
}
