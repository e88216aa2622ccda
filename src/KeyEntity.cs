using UnityEngine;
using Zenject;

/// <summary>
/// A shop key lying in a wow room in place of a relic. It is picked up through its KeyView, which
/// adds it to the profile's keys, and a key lies in one place of the level at a time.
/// </summary>
public class KeyEntity : ResourceEntity
{
    [Inject] private ProfileEntityContainer Profiles;

    public KeyEntity(DraggingRelicDescription key, InjectedCreatingPrefabsFactory factory) : base(key, factory)
    {
        factory.Inject(this);
    }

    /// <summary>
    /// A key the profile has locked for generation is not generated again.
    /// </summary>
    public bool CanGenerate()
    {
        return Profiles.ChooseEntity == null || !Profiles.ChooseEntity.HasRelic(Relic);
    }

    public override void Generate(Vector3Int cell)
    {
        base.Generate(cell);
        ShortAccess.ShopRelics.AddGettingKey(Relic);

        if (View.TryGetComponent(out KeyView keyView))
        {
            keyView.Init(this);
            keyView.OnPickup += Profiles.ChooseEntity.AdjustKey;
        }
    }
}
