/*
 * Balance asset type with no members beyond those it inherits.
 */
using System;
using Object = UnityEngine.Object;

namespace Balance
{
    public class Tag : BalanceObject
    {
    }
}
