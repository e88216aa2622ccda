using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A wow location or wow room placed past a branch exit: a room layout (0 outside, 1 unbreakable,
/// 7 relic cell, 9 open) with its size tag, relics and cover sprite.
/// </summary>
public class LocationDescription : RoomDescription
{
    public RoomSizeTag Tag;
    public List<DraggingRelicDescription> Relics = new List<DraggingRelicDescription>();
    public FadeRoomBackground BackgroundPrefab;

    [Header("Wow room")]
    public bool CanSpawnScheme;
    /// <summary>
    /// Chance, from 0 to 1, that the room is offered to a biome of its size.
    /// </summary>
    [Range(0, 1)] public float SpawnChance = 1f;
    /// <summary>
    /// Whether the room may appear in more than one biome of a tier.
    /// </summary>
    public bool CanDouble;

    /// <summary>
    /// Logs what generation would fail on: no enter, no exit, or a layout smaller than Size.
    /// </summary>
    public virtual void Validate()
    {
        if (Enters == null || Enters.Count == 0)
        {
            Debug.LogError(name + " has no enter");
        }

        if (Exits == null || Exits.Count == 0)
        {
            Debug.LogError(name + " has no exit");
        }

        if (RoomData == null || RoomData.GetLength(0) < Size.x || RoomData.GetLength(1) < Size.y)
        {
            Debug.LogError(name + " has a layout smaller than its size " + Size);
        }
    }
}
