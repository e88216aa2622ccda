/*
 * A popup that describes a shop relic element. Rework rebuilds it, showing the current tier's
 * name, description and parameters, and the next tier's description and projected parameters, or
 * placeholder terms when the next tier is locked. Parameter views are instantiated and tracked in
 * Params so the next Rework destroys them. Layouts are rebuilt every frame in Update, once after a
 * short delay in OnEnable and at the end of Rework.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenject;
using UnityEngine;
using UnityEngine.UI;

public class ShopAbilityDescriptionPopup : MonoBehaviour
{
    /// <summary>
    /// Placeholder localization terms used instead of the name and description of a locked tier.
    /// </summary>
    private const string TopSecretHeaderTerm = "ShoproomNames/Unknown1Name";
    private const string TopSecretTextTerm = "ShoproomDesc/Unknown1Desc";

    [SerializeField] private ShopRelicElement Ability;
    
    [SerializeField] private LocalizedTextMeshProUGUI Header;
    
    [SerializeField] private LocalizedTextMeshProUGUI Description;
    [SerializeField] private LocalizedTextMeshProUGUI RelicDescription;

    [SerializeField] private Transform CurrentContent;
    [SerializeField] private Transform CurrentParamContent;

    [SerializeField] private LocalizedTextMeshProUGUI NextDescription;
    [SerializeField] private Transform NextContext;
    [SerializeField] private Transform NextParamContent;
    [SerializeField] private ParamView Param;

    [SerializeField] private GameObject NotAvailableObject;
    [SerializeField] private GameObject NextLevelObject;

    [Inject] ProfileEntityContainer ProfileContainer;

    
    IList<ParamView> Params = new List<ParamView>();

    /// <summary>
    /// The next tier is locked when it is not unlocked by default and the chosen profile lacks its
    /// plan relic.
    /// </summary>
    public bool NextAbilityLocked
        => !Ability.NextAbility.IsUnlockedDefault && !ProfileContainer.ChooseEntity.HasRelic(Ability.NextAbility.PlanRelic);

    /// <summary>
    /// After a 10 ms delay this rebuilds the layout of the existing parameter views; the check
    /// skips views that have already been destroyed.
    /// </summary>
    private async void OnEnable()
    {
        await Task.Delay(10);
        for (int i = 0; i < Params.Count; i++)
        {
            if (Params[i])
                LayoutRebuilder.ForceRebuildLayoutImmediate(Params[i].transform as RectTransform);
        }
    }
    
    private void Update()
    {
        for (int i = 0; i < Params.Count; i++)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(Params[i].transform as RectTransform);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(NextContext as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(CurrentContent as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }

    public async void Rework()
    {
        // Old views are removed first so repeated calls do not pile up; with no Ability the popup
        // is left empty after clearing.
        for (int i = 0; i < Params.Count; i++)
        {
            Destroy(Params[i].gameObject);
        }
        Params.Clear();
        
        if (!Ability)
            return;
        // The not-available marker shows only when a next tier exists and is disabled.
        NotAvailableObject.SetActive(Ability.NextAbility is { IsEnable: false });

        // The secret header is used only when there is no current tier and the next tier is
        // locked; otherwise the header uses the current tier's name, or the next tier's if there
        // is no current one.
        if (!Ability.CurrentAbility && Ability.NextAbility && NextAbilityLocked)
        {
            Header.SetId(TopSecretHeaderTerm);
        }
        else
        {
            var ab = Ability.CurrentAbility ? Ability.CurrentAbility : Ability.NextAbility;
            Header.SetId(ab.Name.Term);
        }

        NextLevelObject.SetActive(Ability.CurrentAbility && Ability.NextAbility);
        CurrentContent.gameObject.SetActive(Ability.CurrentAbility);
        
        if (Ability.CurrentAbility)
        {
            // The first tier's description is shown only from tier 2 upward, and only when the
            // current ability has ShowMechDesc set.
            RelicDescription.SetId(Ability.Tiers[0].Description.Term);
            RelicDescription.gameObject.SetActive(Ability.CurrentAbility.ShowMechDesc && Ability.CurrentTier > 1);
            Description.SetId(Ability.CurrentAbility.Description.Term);
            for (int i = 0; i < Ability.CurrentAbility.Params.Count; i++)
            {
                if (Ability.CurrentAbility.Params[i].IsShowingPopup)
                {
                    var p = Instantiate(Param, CurrentParamContent);
                    p.Set(Ability.CurrentAbility.Params[i].Param.Parameter, 
                        Ability.GetValue(Ability.CurrentAbility.Params[i].Param.Parameter));
                    Params.Add(p);
                    LayoutRebuilder.MarkLayoutForRebuild(p.transform as RectTransform);
                }    
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(CurrentParamContent as RectTransform);
        }
        
        NextContext.gameObject.SetActive(Ability.NextAbility);

        if (Ability.NextAbility)
        {
            if (NextAbilityLocked)
            {
                NextDescription.SetId(TopSecretTextTerm);
            }
            else
            {
                NextDescription.SetId(Ability.NextAbility.Description.Term);
                for (int i = 0; i < Ability.NextAbility.Params.Count; i++)
                {
                    if (Ability.NextAbility.Params[i].IsShowingPopup)
                    {
                        var p = Instantiate(Param, NextParamContent);
                        p.Set(Ability.NextAbility.Params[i].Param.Parameter, 
                            Ability.GetValue(Ability.NextAbility.Params[i].Param.Parameter) + Ability.NextAbility.Params[i].Param.Value);
                        Params.Add(p);
                        LayoutRebuilder.MarkLayoutForRebuild(p.transform as RectTransform);
                    }   
                }
                LayoutRebuilder.ForceRebuildLayoutImmediate(NextParamContent as RectTransform);
            }
        }
        // Rebuilding again after a short delay lets the newly added views settle before the
        // containers are measured.
        await Task.Delay(10);
        LayoutRebuilder.ForceRebuildLayoutImmediate(NextContext as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(CurrentContent as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }
}
