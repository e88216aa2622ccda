/*
 * Routes vein preparation to one ZoneVeinGenerator per zone and creates each generator on its
 * first use. The indexer returns a zone's clusters straight from its generator, so it throws
 * KeyNotFoundException for a zone that was never prepared.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public class ClusterGeneratorVisitor : IResourceClusterGenerator
{
    public ClusterGeneratorVisitor(Vector3Int enterPoint, GizmosRender render)
    {
        EnterPoint = enterPoint;
        Render = render;
    }
    
    public IList<ClusterData> this[ZoneDescription zone] => Generators[zone].Clusters;

    private LevelDescription Description;
    private Vector3Int EnterPoint;
    private GizmosRender Render;
    private IDictionary<ZoneDescription, ZoneVeinGenerator> Generators = new Dictionary<ZoneDescription, ZoneVeinGenerator>();

    public void Prepare<T>(System.Collections.Generic.IEnumerable<UnityEngine.Vector3Int> positions, T veinData, ZoneDescription zone, TimeSpan span, CancellationToken token, string zoneName) where T : LevelVeinData
    {
        ZoneVeinGenerator generator;
        // Only the lookup and creation are locked, so concurrent calls for one zone share one
        // generator, while its Prepare runs outside the lock.
        lock (Generators)
        {
            if (!Generators.ContainsKey(zone))
                Generators.Add(zone, new ZoneVeinGenerator(zone, Render));
            generator = Generators[zone];
        }

        generator.Prepare(positions, veinData, zone, span, token, zoneName);
    }
}
