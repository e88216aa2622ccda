/*
 * Creates the player by instantiating the player description's unit prefab at a position through
 * the injecting factory, then wrapping the view in a UnitEntity. It keeps the latest entity and
 * view in properties that each Create call overwrites.
 */
using UnityEngine;
using Zenject;

public class PlayerFactory : ISessionFactory<IUnitEntity, Vector3>
{
    private UnitView PlayerView;
    private PlayerDescription Description;
    private InjectedCreatingPrefabsFactory Factory;

    public IUnitEntity CreatedPlayerEntity { get; private set; }

    public IUnitView CreatedPlayerView { get; private set; }

    [Inject]
    public PlayerFactory(PlayerDescription description, InjectedCreatingPrefabsFactory factory)
    {
        Description = description;
        Factory = factory;
    }

    public IUnitEntity Create(Vector3 position)
    {
        var view = Factory.Instantiate<UnitView>(Description.UnitPrefab, position, Quaternion.identity, null);
        var entity = new UnitEntity(Description, view);

        CreatedPlayerEntity = entity;
        CreatedPlayerView = view;

        return entity;
    }
}
