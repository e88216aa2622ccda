/*
 * Health receiver for hub blocks, with a fixed name and the health and team given at construction.
 */
using UnityEngine;


public class BlockHubEntity : IHealthReceiver
{
    public BlockHubEntity(HealthEntity healthEntity, TeamTag team)
    {
        Health = healthEntity;
        Team = team;
    }

    public string Name => "HubBlock";

    public TeamTag Team { get; private set; }

    public HealthEntity Health { get; private set; }
}
