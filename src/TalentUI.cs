using UnityEngine;
using Zenject;

/// <summary>
/// A HUD element tied to one talent of the tree. It registers itself with TalentInjectUI and is
/// handed the talent through OnSetDescription once that talent is bought.
/// </summary>
public abstract class TalentUI : MonoBehaviour
{
    [SerializeField]
    private TalentDescription TalentDescription;

    public TalentDescription Talent => TalentDescription;

    [Inject]
    private void Register(TalentInjectUI injector)
    {
        injector.AddView(this);
    }

    public void SetDescription(TalentDescription talent)
    {
        OnSetDescription(talent);
    }

    protected abstract void OnSetDescription(TalentDescription talent);
}
