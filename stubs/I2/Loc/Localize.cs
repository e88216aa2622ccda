// Stand-in for I2 Localization's Localize component (I2.Loc): only what src/ uses (the translation being applied,
// which callbacks may rewrite).
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public static string MainTranslation;
    }
}
