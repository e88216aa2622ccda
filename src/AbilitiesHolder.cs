/*
 * Builds one ability icon for each owned relic under a panel and sends numbered ability input to
 * the matching icon. Awake walks the serialized relics in order and appends either a created icon
 * or a null placeholder for each one. This keeps the icon list index-aligned with the relic array,
 * which OnAbilityInput relies on and IsPopupActive scans. The input event is subscribed in Awake
 * and dropped in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Windows.Core;

public class AbilitiesHolder : MonoBehaviour
{
    private const int AbilitiesCount = 4;
    
    [SerializeField] private AbilityIconUI Prefab;
    [SerializeField] private Transform Panel;
    [SerializeField] private WindowAsset Asset;
    [SerializeField] private GameObject PromptImagesPanel;
    [SerializeField] private ShopRelicElement[] Relics;
    [Zenject.Inject] private InjectedCreatingPrefabsFactory PrefabsFactory;
    [Zenject.Inject] private IShopAbilityInput Input;

    /// <summary>
    /// Holds one entry per relic, with null for relics at tier 0, so position i refers to
    /// Relics[i].
    /// </summary>
    private List<AbilityIconUI> AbilityIconUI = new List<AbilityIconUI>(AbilitiesCount);

    private void Awake()
    {
        Input.OnAbilityShot += OnAbilityInput;
        // Counts only relics with a tier above zero; for example, tiers 2, 0, 1 give index 2 and
        // an icon list of [icon, null, icon].
        var index = 0;
        for (var i = 0; i < Relics.Length; i++)
        {
            if (Relics[i].CurrentTier > 0)
            {
                CreateAbilityIcon(Relics[i].Id, Relics[i].Tiers[0].Name.Term, 
                    Relics[i].DescriptionTerm.Term, Relics[i].EnableRelicSprite, 
                    Relics[i].DisableRelicSprite, Relics[i].InputKey);
                index++;
            }
            else
            {
                // The placeholder keeps the list aligned with Relics even though no icon was
                // created.
                AbilityIconUI.Add(null);
            }
        }

        // Prompt images are shown only when at least two relics are owned.
        PromptImagesPanel.SetActive(index > 1);
    }

    private void OnAbilityInput(int Obj)
    {
        // Input numbers are one-based: ability 1 maps to Relics[0] and AbilityIconUI[0].
        var index = Obj - 1;
        // The tier check skips slots that hold the null placeholder.
        if (Relics[index].CurrentTier > 0)
        {
            AbilityIconUI[index].Activate();
        }
    }

    private void OnDestroy()
    {
        AbilityIconUI.Clear();
        Input.OnAbilityShot -= OnAbilityInput;
    }

    private void CreateAbilityIcon(string relicName, string header, string description, Sprite iconSprite,
                                Sprite disableIconSprite, string inputKey)
    {
        // The injected factory instantiates the prefab under Panel; the new icon is appended last,
        // so calls must follow relic order to keep the alignment.
        var drawingParents = PrefabsFactory.Instantiate(Prefab, Panel);

        drawingParents.Init(relicName, header, description, iconSprite, disableIconSprite, inputKey);
        AbilityIconUI.Add(drawingParents);
    }

    public bool IsPopupActive()
    {
        var isPopupActive = false;
        for (var i = 0; i < AbilityIconUI.Count; i++)
        {
            // Null placeholders count as not selected; any selected icon makes the result true.
            isPopupActive |= AbilityIconUI[i] != null && AbilityIconUI[i].IsSelected;
        }
        return isPopupActive;
    }

}
