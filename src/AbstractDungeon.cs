using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// A rectangular dungeon to the right of its entry point. Prepare rolls its size from the
/// description and lays the unbreakable border with an enter on the left side and an exit on the
/// right side; subclasses fill the inside.
/// </summary>
public abstract class AbstractDungeon
{
    public abstract bool IsGenerated { get; protected set; }
    public abstract bool IsPrepared { get; protected set; }

    public Vector3Int StartPointPosition { get; protected set; }
    public Vector3Int EndPointPosition { get; protected set; }
    public Vector3Int EnterPointPosition { get; protected set; }
    public Vector3Int ExitPointPosition { get; protected set; }

    public IList<Vector3Int> UnbreakableBlocksMeta = new List<Vector3Int>();

    protected Tilemap World;
    protected GizmosRender Render;

    private AbstractDungeonDescription Description;
    private Vector3Int EntryPoint;

    protected AbstractDungeon(Tilemap world, AbstractDungeonDescription description, GizmosRender render, Vector3Int entryPoint)
    {
        World = world;
        Description = description;
        Render = render;
        EntryPoint = entryPoint;
    }

    public virtual Task Prepare(CancellationToken token)
    {
        var random = new System.Random();
        var size = new Vector3Int(
            random.Next(Description.MinSize.x, Description.MaxSize.x + 1),
            random.Next(Description.MinSize.y, Description.MaxSize.y + 1));

        // The entry point sits in the middle of the left side.
        EnterPointPosition = EntryPoint;
        StartPointPosition = EntryPoint + Vector3Int.down * (size.y / 2);
        EndPointPosition = StartPointPosition + size;
        ExitPointPosition = new Vector3Int(EndPointPosition.x, random.Next(StartPointPosition.y + 1, EndPointPosition.y));

        UnbreakableBlocksMeta.Clear();
        for (int x = StartPointPosition.x; x <= EndPointPosition.x; x++)
        {
            for (int y = StartPointPosition.y; y <= EndPointPosition.y; y++)
            {
                var position = new Vector3Int(x, y);
                var isBorder = x == StartPointPosition.x || x == EndPointPosition.x || y == StartPointPosition.y || y == EndPointPosition.y;
                if (isBorder && position != EnterPointPosition && position != ExitPointPosition)
                {
                    UnbreakableBlocksMeta.Add(position);
                }
            }
        }

        token.ThrowIfCancellationRequested();
        return Task.CompletedTask;
    }

    public abstract Task Generate(CancellationToken token);

    /// <summary>
    /// Marks the enter and exit while the player is within the dungeon's bounds.
    /// </summary>
    public virtual void CheckDistance(Vector3 playerPosition)
    {
        if (!Render || !World)
        {
            return;
        }

        var cell = World.WorldToCell(playerPosition);
        var isInside = cell.x >= StartPointPosition.x && cell.x <= EndPointPosition.x
            && cell.y >= StartPointPosition.y && cell.y <= EndPointPosition.y;

        Render.ClearTempGizmos("dungeonPoints");
        if (isInside)
        {
            Render.AddTempTilemapGizmos("dungeonPoints", EnterPointPosition, Vector3.one, Color.cyan);
            Render.AddTempTilemapGizmos("dungeonPoints", ExitPointPosition, Vector3.one, Color.blue);
        }
    }

    public virtual void Dispose()
    {
        UnbreakableBlocksMeta.Clear();
    }
}
