/*
 * Brings shop entries in line with the chosen profile whenever enabled, and handles their
 * purchases. Each bought relic is stored in the profile as an "id:tier" string; OnEnable reads
 * these into each entry's tier, and OnBuy replaces an element's string with the next tier and
 * spends dust. After setup and after each purchase it checks whether every relic is fully bought
 * and, if so, raises a stat.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Balance;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ShopStarter : MonoBehaviour
{
    [SerializeField]
    private ShopRelicBehaviour[] Relics;

    [SerializeField]
    private SDK.Stat StatMetaShop;

    [Inject]
    private ProfileEntityContainer Profiles;

    private void Reset()
    {
        Relics = GetComponentsInChildren<ShopRelicBehaviour>();
    }
    
    private async void OnEnable()
    {
        await Task.Delay(50);
        for (var i = 0; i < Relics.Length; i++)
        {
            // Reset to 0 first so a relic without a stored string starts unbought; the first
            // matching string wins.
            Relics[i].Tier = 0;
            if (Profiles.ChooseEntity.BoughtRelics != null)
            {
                for (var j = 0; j < Profiles.ChooseEntity.BoughtRelics.Count; j++)
                {
                    var parts = Profiles.ChooseEntity.BoughtRelics[j].Split(':');
                    var guid = parts[0];
                    var tier = parts[1];
                    if (Relics[i].Guid.Equals(guid))
                    {
                        Relics[i].Tier = int.Parse(tier);
                        break;
                    }
                }
            }
            Relics[i].Init(OnBuy);
        }
        TryGetAchievement();
        
    }

    private bool OnBuy(ShopAbilityRelic relic, ShopRelicElement element)
    {
        // Not enough dust: plays the failure button sound and reports no purchase.
        if (Profiles.ChooseEntity.DustQuantity < relic.Cost)
        {
            AdvancedAudioManager.PlayButtonUI(false);
            return false;
        }

        if (Profiles.ChooseEntity.BoughtRelics == null)
        {
            Profiles.ChooseEntity.BoughtRelics = new List<string>();
        }
        
        // Example: at tier 1 this removes "X:1" and adds "X:2", since CurrentTier is raised before
        // the new string is built; at tier 0 the removal finds nothing.
        Profiles.ChooseEntity.BoughtRelics.Remove(element.Id + ":" + element.CurrentTier);
        Profiles.ChooseEntity.BoughtRelics.Add(element.Id + ":" + ++element.CurrentTier);
        Profiles.ChooseEntity.AdjustDust(-relic.Cost);
        TryGetAchievement();

        if (element.BuySound.Clip)
        {
            AdvancedAudioManager.Play(element.BuySound);
        }

        return true;
    }


    private void TryGetAchievement()
    {
        for (var i = 0; i < Relics.Length; i++)
        {
            // Stops at the first relic that still has a tier to buy.
            if (!Relics[i].IsBought)
            {
                return;
            }
        }
        
        SdkController.StatIncrease(StatMetaShop);
    }
}
