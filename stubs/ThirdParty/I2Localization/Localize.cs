// Stand-in for I2 Localization's Localize component: only the static translation that OnModifyLocalization callbacks read and rewrite.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public static string MainTranslation;
    }
}
