using System.Collections.Generic;
using Zenject;

/// <summary>
/// Talent container for what a bought talent opens rather than tunes: a talent of a locked player
/// ability unlocks that ability and opens its branch, and a talent watched by a TalentUI element
/// is handed to that element. It is registered before the abilities, so an ability unlocked here
/// registers itself and still receives the same talent from TalentInjector.SetTalent.
/// </summary>
public class TalentInjectUI : ITalentContainer
{
    private readonly List<AbilityDescription> Abilities;
    private readonly List<TalentUI> Views = new List<TalentUI>();
    private readonly TalentInjector Injector;

    public List<TalentDescription> Talents { get; } = new List<TalentDescription>();

    [Inject]
    public TalentInjectUI(PlayerDescription playerDescription, TalentInjector injector)
    {
        Abilities = playerDescription.AbilitiesDescriptions;
        Injector = injector;

        for (int i = 0; i < Abilities.Count; i++)
        {
            if (Abilities[i].Talents != null)
            {
                Talents.AddRange(Abilities[i].Talents);
            }
        }
    }

    /// <summary>
    /// Called by a TalentUI element when it is injected.
    /// </summary>
    public void AddView(TalentUI view)
    {
        Views.Add(view);

        if (view.Talent)
        {
            Talents.Add(view.Talent);
        }
    }

    public void SetTalent(TalentDescription talent)
    {
        for (int i = 0; i < Abilities.Count; i++)
        {
            AbilityDescription ability = Abilities[i];

            if (ability.IsUnlocked || ability.Talents == null || !ability.Talents.Contains(talent))
            {
                continue;
            }

            // The ability's Unlock registers it with the injector, which then applies this talent to it.
            ability.IsUnlocked = true;

            if (ability.TalentBranch)
            {
                Injector.OpenBranch(ability.TalentBranch);
            }
        }

        for (int i = 0; i < Views.Count; i++)
        {
            if (Views[i] && Views[i].Talent == talent)
            {
                Views[i].SetDescription(talent);
            }
        }
    }
}
