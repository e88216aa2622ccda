// Stand-in for I2 Localization's RegisterGlobalParameters (I2.Loc): a component answering parameter values;
// subclasses override GetParameterValue. The stand-in does not substitute parameters into translations.
// (The real one also implements ILocalizationParamsManager, which src/I2/Loc declares, out of the stubs' reach.)
using UnityEngine;

namespace I2.Loc
{
    public class RegisterGlobalParameters : MonoBehaviour
    {
        public virtual string GetParameterValue(string ParamName)
        {
            return null;
        }
    }
}
