// Placeholder for Behavior Designer's sample namespace Assets.BehaviorDesigner.Samples.AI.Common: the AI tasks import it but use nothing from it; this type only makes the namespace exist.
namespace Assets.BehaviorDesigner.Samples.AI.Common
{
    public static class SamplesAICommonPlaceholder
    {
    }
}
