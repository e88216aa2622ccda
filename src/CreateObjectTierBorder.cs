/*
 * Spawns a prefab on the row just outside or inside one edge of a chosen tier whenever the wall
 * switches into that tier, and removes it on a switch to any other tier. Start subscribes the
 * handler and OnDestroy removes it.
 */
using UnityEngine;
using Zenject;

public class CreateObjectTierBorder : MonoBehaviour
{
    [Inject] private WorldEntity World;
    [Inject] private InjectedCreatingPrefabsFactory Factory;

    [SerializeField]
    private GameObject Prefab;
    [SerializeField]
    private TierDescription Tier;
    [SerializeField]
    private bool IsDownBorder;
    [SerializeField]
    private int Offset;

    private GameObject CreatedObject;
    
    private void Start()
    {
        World.Wall.OnChangeTier += OnChangeTier;
    }

    private void OnDestroy()
    {
        World.Wall.OnChangeTier -= OnChangeTier;
    }

    private void OnChangeTier(TierEntity from, TierEntity to)
    {
        if (to.TierDescription == Tier)
        {
            var pos = World.Wall.Tilemap.GetCellCenterWorld(
                new Vector3Int(World.Wall.WallX, IsDownBorder ? to.Borders.x + Offset : to.Borders.y + Offset));

            CreatedObject = Factory.Instantiate(Prefab, pos, Quaternion.identity, null);
        }
        else
        {
            // Unity's bool check is false for a missing or destroyed object, so switching between
            // two other tiers does nothing.
            if (CreatedObject)
                Destroy(CreatedObject);
        }
    }
}
