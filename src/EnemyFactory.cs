/*
 * Instantiates an enemy's unit prefab at a position through the injecting factory. It calls the
 * view's UpdatePosition, wraps the view in a UnitEntity, and stores the entity and view in the
 * CreatedPlayer properties, which each call overwrites.
 */
using UnityEngine;
using Zenject;

public class EnemyFactory
{
    private InjectedCreatingPrefabsFactory Factory;

    public IUnitEntity CreatedPlayerEntity { get; private set; }

    public IUnitView CreatedPlayerView { get; private set; }

    public EnemyFactory(InjectedCreatingPrefabsFactory factory)
    {
        Factory = factory;
    }

    public UnitEntity Create(EnemyDescription description, Vector3 position)
    {
        var view = Factory.Instantiate<UnitView>(description.UnitPrefab, position, Quaternion.identity, null);
        view.UpdatePosition();
        var entity = new UnitEntity(description, view);

        CreatedPlayerEntity = entity;
        CreatedPlayerView = view;

        return entity;
    }
}
