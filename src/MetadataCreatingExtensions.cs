/*
 * Builds a biome's block grid in stages through extension methods. Room cells are first coded as
 * unbreakable, enter, exit or placeable. A weighted roll then picks a room set, and the rooms'
 * sizes are merged into one biome size. The rooms are stitched into a shared byte grid that zones,
 * blocks, resources and voids are later written into. The stages share state on BiomeMetadata:
 * RollingRooms fills Rooms, CalculateRooms derives Size from Rooms, CombineRooms allocates Blocks
 * from Size and sets EnterHeight, and GenerateZones reads all three, so they must run in that
 * order.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class MetadataCreatingExtensions
{
    /// <summary>
    /// Writes a code into every cell of RoomData: 1 where a listed position falls, 0 elsewhere,
    /// then 2 for enters and 3 for exits. Exits are checked last, so a cell that is both an enter
    /// and an exit ends as 3.
    /// </summary>
    public static void GenerateUnbreakableBlocks(this RoomDescription room, IList<Vector2Int> positions)
    {
        var targetX = 0;
        var targetY = 0;

        for (var x = 0; x < room.Size.x; x++)
        {
            for (var y = 0; y < room.Size.y; y++)
            {
                targetX = x;
                targetY = y;

                for (var i = 0; i < positions.Count; i++)
                {
                    // Positions arrive in outer coordinates and are shifted by room.Min into
                    // room-local ones. Enters and exits below are compared to local x and y
                    // unshifted. If positions is empty, this loop never runs and the cell keeps
                    // its earlier value.
                    var checkPos = positions[i] - room.Min;

                    if (checkPos.x == x && checkPos.y == y)
                    {
                        room.RoomData[targetX, targetY] = 1;

                        break;
                    }
                    else
                        room.RoomData[targetX, targetY] = 0;
                }

                for (var i = 0; i < room.Enters.Count; i++)
                {
                    if (x == room.Enters[i].x)
                        if (y == room.Enters[i].y)
                        {
                            room.RoomData[targetX, targetY] = 2;

                            break;
                        }
                }

                for (var i = 0; i < room.Exits.Count; i++)
                {
                    if (x == room.Exits[i].x)
                        if (y == room.Exits[i].y)
                        {
                            room.RoomData[targetX, targetY] = 3;

                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Turns free cells (0) into placeable cells (9) where LevelGenerator.CanGenerate accepts them,
    /// searching the bounds from zero to Size minus one.
    /// </summary>
    public static void GeneratePlacingBlocks(this RoomDescription room)
    {
        LevelGenerator generator = new();

        for (int x = 0; x < room.Size.x; x++)
        {
            for (int y = 0; y < room.Size.y; y++)
            {
                if (room.RoomData[x, y] == 0)
                {
                    // The predicate reads RoomData live and treats any nonzero cell as occupied.
                    // Cells already turned to 9 earlier in this scan therefore count as occupied
                    // for later cells, so the result depends on the x-then-y scan order.
                    if (generator.CanGenerate(Vector3Int.zero, (Vector3Int)room.Size - Vector3Int.one, new(x, y), (position) => room.RoomData[position.x, position.y] != (byte)0))
                    {
                        room.RoomData[x, y] = 9;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Records one block of kind index in the zone and returns the byte code to write into the
    /// grid. The entry is created on first use and named from a one-based index, so index 0 gives
    /// "Block1". Health comes from the biome's HPBlock1 to HPBlock3. Indices above 2 get health 0
    /// and return the PlacingBlock code, which leaves the cell marked placeable.
    /// </summary>
    public static byte AddBlock(this BiomeDescription biome, ZoneMetadata zone, int index, Vector2Int position)
    {
        zone.Blocks[index] ??= new BlockMetadata();
        zone.Blocks[index].Name = "Block" + (index + 1);
        zone.Blocks[index].Count++;
        zone.Blocks[index].Positions ??= new();
        zone.Blocks[index].Positions.Add(position);

        if (biome)
            zone.Blocks[index].BlockHealth = index switch
            {
                0 => biome.HPBlock1,
                1 => biome.HPBlock2,
                2 => biome.HPBlock3,
                _ => (int)default
            };
        else
            zone.Blocks[index].BlockHealth = 1;

        return index switch
        {
           0 => (byte)BiomeDescription.BlockTypes.Block1,
           1 => (byte)BiomeDescription.BlockTypes.Block2,
           2 => (byte)BiomeDescription.BlockTypes.Block3,
           _ => (byte)BiomeDescription.BlockTypes.PlacingBlock
        };
    }

    /// <summary>
    /// Fills placeable cells within the zone's distance band from startPosition with blocks chosen
    /// by zone.GetBlock, changing blocks in place. Every converted cell is also listed in
    /// blocksPositions.
    /// </summary>
    public static void GenerateBlocks(this ZoneMetadata metaData, ZoneDescription zone, ref byte[,] blocks, Vector2Int startPosition, Vector2Int size, out List<Vector2Int> blocksPositions,  BiomeDescription biome = null)
    {
        blocksPositions = new();
        // The band is widened by one cell on each side and compared in squared units. Min 3 and
        // max 6 give sqrMin 4 and sqrMax 49, so a cell at offset (3,4), squared distance 25,
        // qualifies. A minimum of 0 still gives sqrMin 1, which excludes the start cell itself.
        var sqrMin = Math.Pow(zone.MinDistanceFromEnterPoint - 1, 2);
        var sqrMax = Math.Pow(zone.MaxDistanceFromEnterPoint + 1, 2);

        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                var position = new Vector2Int(x, y);
                var distCurrent = (position - startPosition).sqrMagnitude;

                if (blocks[x, y] == (byte)BiomeDescription.BlockTypes.PlacingBlock)
                    if (distCurrent >= sqrMin && distCurrent <= sqrMax)
                    {
                        blocks[x, y] = biome.AddBlock(metaData, zone.GetBlock(), position);
                        blocksPositions.Add(position);
                    }
            }
        }
    }

    /// <summary>
    /// Returns true when a uniform roll in [0,1) is at most weight, so weight 0.25 passes about a
    /// quarter of the time and any weight of 1 or more always passes.
    /// </summary>
    public static bool Roll(this System.Random random, float weight) => random.NextDouble() <= weight;
    /// <summary>
    /// Picks an index with probability proportional to its weight by walking cumulative sums. For
    /// weights {1,3}, the total is 4; a roll of 2.5 fails at 1 and passes at 4, giving index 1. The
    /// raw roll is returned through value. An empty array returns 0.
    /// </summary>
    public static int Weight(this System.Random random, out float value, params float[] weights)
    {
        var all = 0f;

        for (int i = 0; i < weights.Length; i++)
            all += weights[i];

        value = (float)random.NextDouble() * all;
        var temp = 0f;

        for (int i = 0; i < weights.Length; i++)
        {
            temp += weights[i];

            if (value <= temp)
                return i;
        }

        return (int)default;
    }

    /// <summary>
    /// Picks one weighted size entry, creates that entry's RoomCount rooms, and stores them in
    /// metadata.Rooms. Rooms that come back null or with a blank GridName are dropped, so Rooms can
    /// be shorter than RoomCount. With no RoomWeight entries, Rooms becomes an empty array.
    /// </summary>
    public static void RollingRooms(this BiomeSpawnSettings biome, BiomeMetadata metadata, ProfileEntity profile, string tierDebug, System.Random? rnd = null)
    {
        var rooms = new List<RoomMetadata>();

        if (biome.RoomWeight != null && biome.RoomWeight.Count > 0)
        {
            // Every entry's weight is read, and rnd must be non-null.
            var weight = rnd!.Weight(out var end, biome.RoomWeight.Select(w => w.Weight).ToArray());
            var resultMessage = string.Join(", ", new[] { tierDebug, biome.Biome.Name, "Room Count " + biome.RoomWeight[weight].Size.RoomCount, "Chance " + end });

            Debug.Log($"====== {resultMessage} ======");

            metadata.SizeTag = biome.RoomWeight[weight].Size;

            for (var i = 0; i < metadata.SizeTag.RoomCount; i++)
            {
                // Every room is taken from the size tag of the chosen weight.
                var room = biome.Biome[metadata.SizeTag]?.CreateMetadata(profile, rnd);

                if (room != null && !string.IsNullOrWhiteSpace(room.GridName))
                    rooms.Add(room);
            }

            // When the first room's grid name contains "Rock", the profile's start dungeon list is
            // replaced with every kept room's grid name, in order.
            if (rooms.Count > 0 && rooms[0] != null && !string.IsNullOrWhiteSpace(rooms[0].GridName) && rooms[0].GridName.Contains("Rock"))
            {
                profile.StartDungeonNames.Clear();

                for (var i = 0; i < rooms.Count; i++)
                    profile.StartDungeonNames.Add(rooms[i].GridName);
            }
        }

        metadata.Rooms = new RoomMetadata[rooms.Count];

        for (var i = 0; i < metadata.Rooms.Length; i++)
            metadata.Rooms[i] = rooms[i];
    }

    /// <summary>
    /// Sets Size from the rooms laid left to right, each room's enter aligned to the previous
    /// room's exit height. It returns how many rows the rooms step downward in total, or -1 when
    /// the first room has no height, in which case Size is left unchanged. Rooms must hold at least
    /// one element.
    /// </summary>
    public static int CalculateRooms(this BiomeMetadata biomeMetadata)
    {
        if (biomeMetadata.Rooms[0].Size.y <= 0)
            return -1;

        biomeMetadata.Size = biomeMetadata.Rooms[0].Size + Vector2Int.one;
        var CountLeft = 0;

        if (biomeMetadata.Rooms.Length > 1)
        {
            for (var i = 1; i < biomeMetadata.Rooms.Length; i++)
            {
                var currentEnter = biomeMetadata.Rooms[i].EnterPos.y;
                var prevExit = biomeMetadata.Rooms[i - 1].ExitPos.y;

                biomeMetadata.Size.x += biomeMetadata.Rooms[i].Size.x;
                // Each step adds how far the new room rises above the previous one plus how far it
                // drops below it. Take a previous height 10 with its exit at 4, and a current
                // height 12 with its enter at 7. Above, 5 versus 6 gives 0; below, 7 minus 4 gives
                // 3, so height grows by 3.
                biomeMetadata.Size.y += Math.Clamp(biomeMetadata.Rooms[i].Size.y - currentEnter - (biomeMetadata.Rooms[i - 1].Size.y - prevExit), 0, int.MaxValue) + Math.Clamp(currentEnter - prevExit, 0, int.MaxValue);
            }

            for (var i = biomeMetadata.Rooms.Length - 1; i > 0; i--)
            {
                var currentEnter = biomeMetadata.Rooms[i].EnterPos.y;
                var prevExit = biomeMetadata.Rooms[i - 1].ExitPos.y;

                // This sums only the downward drops, the second term above, so the reverse order
                // does not change the total.
                CountLeft += Math.Clamp(currentEnter - prevExit, 0, int.MaxValue);
            }

            biomeMetadata.Size += Vector2Int.one;
        }

        return CountLeft;
    }

    /// <summary>
    /// Copies every room into one Blocks grid, one dimension larger than Size on each axis. The
    /// cursor starts at startHeight plus the first room's enter height; for a start height of 5 and
    /// an enter at 3, EnterHeight is 8 and the first room's origin y is 5.
    /// </summary>
    public static void CombineRooms(this BiomeMetadata metadata, int startHeight)
    {
        metadata.Blocks = new byte[metadata.Size.x + 1, metadata.Size.y + 1];
        var position = Vector2Int.zero;
        var y = 0;
        var x = 0;
        var i = 0;

        metadata.EnterHeight = startHeight + metadata.Rooms[0].EnterPos.y;
        position.y = metadata.EnterHeight;
        try
        {
            for (i = 0; i < metadata.Rooms.Length; i++)
            {
                var currentEnter = metadata.Rooms[i].EnterPos.y;

                // Each room is placed so its enter row lines up with the cursor, clamped so the
                // origin never goes below row 0.
                position.y = Math.Clamp(position.y - currentEnter, 0, int.MaxValue);

                var tempY = position.y;
                var tempX = position.x;

                for (x = 0; x < metadata.Rooms[i].Size.x; x++)
                    for (y = 0; y < metadata.Rooms[i].Size.y; y++)
                    {
                        var currentPos = new Vector3Int(position.x + x, position.y + y);
                        var currentIndex = new Vector3Int(x, y);

                        // Only empty cells are written, so where rooms overlap, the earlier room's
                        // cell is kept.
                        if (metadata.Blocks[position.x + x, position.y + y] == (byte)default)
                            metadata.Blocks[position.x + x, position.y + y] = metadata.Rooms[i].Blocks[x, y];

                        if (metadata.Blocks[position.x + x, position.y + y] == (byte)GridPrefab.Types.Exit)
                        {
                            // Exit cells other than the room's own ExitPos are cleared. The real
                            // exit becomes the biome exit code, and the cursor moves there so the
                            // next room starts at this exit. If no exit matches, the next room
                            // starts at this room's origin.
                            if (currentIndex != metadata.Rooms[i].ExitPos)
                                metadata.Blocks[position.x + x, position.y + y] = (byte)GridPrefab.Types.Default;
                            else
                            {
                                metadata.Blocks[position.x + x, position.y + y] = (byte)BiomeDescription.BlockTypes.Exit;
                                tempY = position.y + y;
                                tempX = position.x + x;

                                if (tempX == 0)
                                {
                                    UnityEngine.Debug.Log(tempY);
                                    UnityEngine.Debug.Log("Current: " + metadata.Rooms[i].GridName);
                                    UnityEngine.Debug.Log("Exit position: " + position.ToString());
                                }
                            }
                            // In the last room the kept exit cell is cleared unless the area has a wow
                            // location, and the exit position is still recorded either way.
                            if (i == metadata.Rooms.Length - 1 && currentIndex == metadata.Rooms[i].ExitPos)
                            {
                                if (!metadata.IsContainsWowLocation)
                                    metadata.Blocks[currentPos.x, currentPos.y] = (byte)GridPrefab.Types.Default;

                                metadata.ExitPos = new(currentPos.x, currentPos.y);
                            }
                        }

                        if (metadata.Blocks[currentPos.x, currentPos.y] == (byte)GridPrefab.Types.Enter)
                        {
                            // Enter cells are first given the exit code, then cleared unless they
                            // are the room's own EnterPos, so only the true enter keeps a passage
                            // code.
                            metadata.Blocks[position.x + x, position.y + y] = (byte)BiomeDescription.BlockTypes.Exit;

                            if (currentIndex != metadata.Rooms[i].EnterPos)
                                metadata.Blocks[currentPos.x, currentPos.y] = (byte)GridPrefab.Types.Default;
                        }
                    }

                position.x = tempX;
                position.y = tempY;
            }
        }
        catch (IndexOutOfRangeException e)
        {
            UnityEngine.Debug.Log(metadata.Name);
            UnityEngine.Debug.Log("Size: " + metadata.Size);

            if (i > 0)
                UnityEngine.Debug.Log("Prev: " + metadata.Rooms[i - 1].GridName);

            UnityEngine.Debug.Log("Current: " + metadata.Rooms[i].GridName);
            UnityEngine.Debug.Log("Exit position: " + position.ToString());

            metadata.Blocks[position.x, position.y] = (byte)BiomeDescription.BlockTypes.Error;
            UnityEngine.Debug.Log((position + new Vector2Int(x, y)).ToString() + " from " + metadata.Size + Vector3Int.one);
            UnityEngine.Debug.Log(i + " from " + metadata.Rooms.Length);

            var message = string.Empty;

            for (var xLog = 0; xLog < metadata.Size.x; xLog++)
            {
                for (int yLog = 0; yLog < metadata.Size.y; yLog++)
                {
                    message += metadata.Blocks[xLog, yLog].ToString();
                }
                message += "\n";
            }

            UnityEngine.Debug.Log(message);
            throw e;
        }
    }

    /// <summary>
    /// Creates one ZoneMetadata per zone of the biome by passing the shared Blocks grid by
    /// reference, the entry point (0, EnterHeight) and Size. CombineRooms must already have run. A
    /// null zone description leaves an empty ZoneMetadata in its slot.
    /// </summary>
    public static void GenerateZones(this BiomeMetadata metadata, BiomeSpawnSettings biome, System.Random rnd, string debugTierName)
    {
        metadata.Zones = new ZoneMetadata[biome.Biome.Zones.Length];
        if (biome.Biome)
        {
            if (biome.Biome.Zones is { Length: > 0 })
                for (var zoneIndex = 0; zoneIndex < biome.Biome.Zones.Length; zoneIndex++)
                {
                    metadata.Zones[zoneIndex] ??= new();
                    if (biome.Biome.Zones[zoneIndex] != null)
                        metadata.Zones[zoneIndex] = biome.Biome.Zones[zoneIndex].CreateMetadata(ref metadata.Blocks, new(0, metadata.EnterHeight), metadata.Size, biome.Biome, debugTierName, rnd);
                }
        }
    }

    /// <summary>
    /// Places one resource vein for a zone and appends its cells, per-cell counts and ore total to
    /// Resources[index], which must already exist. A null generator is replaced with a
    /// ClusterGeneratorVisitor at startPosition.
    /// </summary>
    public static void GenerateResources(this ZoneMetadata metaData, int index, ZoneDescription zone, Vector3Int startPosition, List<Vector3Int> blocks, LevelResourceData resourceVein, IResourceClusterGenerator generator, string biomeName = "")
    {
        if (generator == null)
            generator = new ClusterGeneratorVisitor(startPosition, default);

        metaData.Resources[index].Positions ??= new();
        metaData.Resources[index].PosCounts ??= new();

        // Candidate blocks are limited to the same widened squared-distance band that
        // GenerateBlocks uses, so resources land only in the zone's ring.
        var sqrMin = Math.Pow(zone.MinDistanceFromEnterPoint - 1, 2);
        var sqrMax = Math.Pow(zone.MaxDistanceFromEnterPoint + 1, 2);
        var newBlocks = new List<Vector3Int>();

        for (var i = 0; i < blocks.Count; i++)
        {
            var distCurrent = (blocks[i] - startPosition).sqrMagnitude;

            if (distCurrent >= sqrMin && distCurrent <= sqrMax)
                newBlocks.Add(blocks[i]);
        }

        generator.Prepare<LevelResourceData>(newBlocks, resourceVein, zone, default, default, biomeName + " " + zone.Name + " " + resourceVein.Description.Name);

        for (var i = 0; i < generator[zone].Count; i++)
        {
            // The generator can hold results for other veins in this zone, so only results whose
            // VeinData equals this vein are copied. Positions drop their z component.
            if (generator[zone][i].VeinData.Equals(resourceVein))
            {
                for (var z = 0; z < generator[zone][i].ResourcePosition.Count; z++)
                    metaData.Resources[index].Positions.Add((Vector2Int)generator[zone][i].ResourcePosition[z]);

                for (var z = 0; z < generator[zone][i].ResourceCount.Count; z++)
                    metaData.Resources[index].PosCounts.Add(generator[zone][i].ResourceCount[z]);

                metaData.Resources[index].Count += generator[zone][i].GeneratedOre;
            }
        }
    }

    /// <summary>
    /// Places a void vein over all given blocks, with no distance filter, and adds its distinct
    /// cells to Voids, which must already exist.
    /// </summary>
    public static void GenerateVoids(this ZoneMetadata metaData, ZoneDescription zone, Vector3Int startPosition, List<Vector3Int> blocks, LevelVeinData voidVein, IResourceClusterGenerator generator)
    {
        if (generator == null)
            generator = new ClusterGeneratorVisitor(startPosition, default);

        metaData.Voids.Positions ??= new();

        generator.Prepare(blocks, voidVein, zone, default, default, zone.Name);

        for (var i = 0; i < generator[zone].Count; i++)
        {
            if (generator[zone][i].VeinData.Equals(voidVein))
            {
                for (var z = 0; z < generator[zone][i].ResourcePosition.Count; z++)
                {
                    var pos = (Vector2Int)generator[zone][i].ResourcePosition[z];

                    if (!metaData.Voids.Positions.Contains(pos))
                        metaData.Voids.Positions.Add((Vector2Int)generator[zone][i].ResourcePosition[z]);
                }

                // Count is reset from the distinct position list after each matching result, so
                // duplicates across results are counted only once.
                metaData.Voids.Count = metaData.Voids.Positions.Count;
            }
        }
    }
}
