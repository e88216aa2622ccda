// Stand-in for I2 Localization's LocalizedString (I2.Loc): only what src/ uses (the term name).
// Not the game's own global LocalizedString.
using System;

namespace I2.Loc
{
    [Serializable]
    public class LocalizedString
    {
        public string mTerm;
    }
}
