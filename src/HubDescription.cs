/*
 * Balance data for a hub: its view prefab, serialized health templates, team, and a block count
 * exposed as BlockDestroyCount. The point properties look up named transforms under Hub on every
 * read and return their local positions snapped to whole units. As a side effect, each read sets
 * colour and offset on any EnterExitPointGizmos found there.
 */
using System.Linq;
using UnityEngine;

public class HubDescription : Balance.BalanceObject
{
    public HubView Hub;
    [SerializeField]
    private HealthEntity BlockHealth;
    [SerializeField]
    private HealthEntity HubHealth;
    [SerializeField]
    private int BlocksDestroyingForDestroyHub;
    public TeamTag Team;

    /// <summary>
    /// Each read builds a fresh HealthEntity from the template's Max, Current and Armor, so callers
    /// never hold the serialized instance.
    /// </summary>
    public HealthEntity BlockHealthEntity => new HealthEntity(BlockHealth.Max, BlockHealth.Current, BlockHealth.Armor, false);
    public HealthEntity HubHealthEntity => new HealthEntity(HubHealth.Max, HubHealth.Current, HubHealth.Armor, false);
    public int BlockDestroyCount => BlocksDestroyingForDestroyHub;
    public Vector3 EntryPointLocalPosition
    {
        get
        {
            // GetComponentsInChildren includes Hub itself and skips inactive children by default.
            var tr = Hub.GetComponentsInChildren<Transform>().FirstOrDefault(x => x.name == "EnterPoint");
            Vector3 vector = Vector3.zero;
            if (tr)
            {
                // Rounded, then shifted by half a unit: local (3.4, -1.7) gives (3.5, -1.5). With
                // no EnterPoint found, the result is zero.
                vector = new Vector3(Mathf.RoundToInt(tr.localPosition.x) + 0.5f,
                                     Mathf.RoundToInt(tr.localPosition.y) + 0.5f);
                if (tr.TryGetComponent(out EnterExitPointGizmos entry))
                {
                    entry.Offset = new Vector3(0, -1);
                    entry.Color = Color.green;
                }
            }
            return vector;
        }
    }
    public Vector3 ExitPointLocalPosition
    {
        get
        {
            var tr = Hub.GetComponentsInChildren<Transform>().FirstOrDefault(x => x.name == "ExitPoint");
            Vector3 vector = Vector3.zero;
            if (tr)
            {
                // Rounded without the half-unit shift: (3.4, -1.7) gives (3, -2).
                vector = new Vector3(Mathf.RoundToInt(tr.localPosition.x),
                                     Mathf.RoundToInt(tr.localPosition.y));
                if (tr.TryGetComponent(out EnterExitPointGizmos entry))
                {
                    entry.Offset = Vector3.zero;
                    entry.Color = Color.gray;
                }
            }
            return vector;
        }
    }
}
