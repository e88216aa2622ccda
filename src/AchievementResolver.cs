/*
 * Reports a key achievement to the SDK once the scene starts, based on how many keys the chosen
 * profile holds.
 */
using SDK;
using UnityEngine;
using Zenject;

public class AchievementResolver : MonoBehaviour
{
    [SerializeField] private Stat KeyStat;

    [Inject] private ProfileEntityContainer ProfileContainer;

    /// <summary>
    /// This runs once, in Start, and only when a profile has been chosen; a KeyQuantity of 5 or
    /// more sets KeyStat to exactly 5.
    /// </summary>
    private void Start()
    {
        if (ProfileContainer.ChooseEntity != null)
        {
            if (ProfileContainer.ChooseEntity.KeyQuantity>4)
            {
                SdkController.StatSet(KeyStat, 5);
            }
        }
    }
}
