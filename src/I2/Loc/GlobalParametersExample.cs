/*
 * Global parameter source that returns fixed values for WINNER and NUM PLAYERS, and null for any
 * other name.
 */
using UnityEngine;

namespace I2.Loc
{
    public class GlobalParametersExample : RegisterGlobalParameters
    {
        public override string GetParameterValue(string ParamName)
        {
            if (ParamName == "WINNER") return "Morgan";
            if (ParamName == "NUM PLAYERS") return 5.ToString();

            return null;
        }
    }
}
