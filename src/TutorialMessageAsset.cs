using Balance;
using UnityEngine;

/// <summary>
/// A tutorial popup: the standard window shows Message, a Prefab replaces it with a custom window.
/// </summary>
public class TutorialMessageAsset : BalanceObject
{
    public TutorialMessageData Message;
    public GameObject Prefab;
}
