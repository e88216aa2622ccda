/*
 * Builds layout metadata for a procedural world, from the whole world down to single rooms and
 * zones. The world overload first gathers a shared pool of relics and wow locations from every
 * tier, leaving out relics named in the profile's LockedGenerationRelics. It then passes that pool
 * to the tier overload for each tier. The tier overload makes weighted biome copies through the
 * biome overload, picks story rooms, and hands out wow locations, room locations and relics by
 * removing them from the shared lists. It then stacks biomes and story rooms vertically from one
 * of the tier's borders. The room-level helpers copy a room's byte grid, keep one enter cell and
 * one exit cell, and rewrite the other marker cells.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = System.Random;

public static class MetadataExtentions
{
    /// <summary>
    /// Byte ids stored in room block grids. CreateRoom turns enter and exit cells that were not
    /// chosen into UnbreakableBlockId. The story-room overload turns the leftover enter cells, and
    /// contains cells far from the exit, into FirstBlockId.
    /// </summary>
    public const byte EmptyBlockId = 0;
    public const byte UnbreakableBlockId = 1;
    public const byte EnterBlockId = 2;
    public const byte ExitBlockId = 3;
    public const byte ContainsBlockId = 9;
    public const byte FirstBlockId = 4;
    public const byte SecondBlockId = 5;
    public const byte ThirdBlockId = 6;
    public const byte CustomBlockId = 7;

    /// <summary>
    /// Returns a WorldMetadata whose Tiers array holds one TierMetadata per tier that produced
    /// biomes, sorted by Borders. The relic and wow-location lists built here are passed by
    /// reference to every tier call, and those calls remove entries as they place them.
    /// </summary>
    public static async Task<WorldMetadata> CreateMetadata(this WorldDescription world, ProfileEntity profile)
    {
        var result = new WorldMetadata();

        var tiers = new List<TierMetadata>(world.Tiers.Count);
        var wowLocations = new List<LocationDescription>();
        var relics = new List<DraggingRelicDescription>();
        var storyRooms = new List<StoryLocationsHandler>();

        // Init runs with the tier count before the tier step writes tiers[i] by index, because a
        // List indexer only accepts indexes below its Count.
        CollectionsExtensions.Init(tiers, world.Tiers.Count);

        // Walks every biome of every tier and collects distinct, non-null relics from three
        // sources: the biome's own Relics, its wow location's Relics and each wow room's Relics.
        // The null checks use Unity's object bool, so destroyed assets are skipped too.
        for (int i = 0; i < world.Tiers.Count; i++)
        {
            for (int j = 0; j < world.Tiers[i].Biomes.Count; j++)
            {
                var biome = world.Tiers[i].Biomes[j];
                for (int k = 0; k < biome.Biome.Relics.Length; k++)
                {
                    var relic = biome.Biome.Relics[k];
                    if (relic && !relics.Contains(relic) && !profile.LockedGenerationRelics.Contains(relic.Name))
                    {
                        relics.Add(relic);
                    }
                }

                // A wow location is added to the pool only the first time it is seen, so a
                // location shared by several biomes contributes its relics once.
                if (biome.WowLocation && !wowLocations.Contains(biome.WowLocation))
                {
                    wowLocations.Add(biome.WowLocation);
                    for (int k = 0; k < biome.WowLocation.Relics.Count; k++)
                    {
                        var relic = biome.WowLocation.Relics[k];
                        if (relic && !relics.Contains(relic) && !profile.LockedGenerationRelics.Contains(relic.Name))
                        {
                            relics.Add(relic);
                        }
                    }
                }

                for (int k = 0; k < biome.WowRooms.Count; k++)
                {
                    if (biome.WowRooms[k])
                    {
                        for (int j1 = 0; j1 < biome.WowRooms[k].Relics.Count; j1++)
                        {
                            var relic = biome.WowRooms[k].Relics[j1];
                            if (relic && !relics.Contains(relic) && !profile.LockedGenerationRelics.Contains(relic.Name))
                            {
                                relics.Add(relic);
                            }
                        }
                    }
                }
            }
        }

        // The tiers are sorted on a copy so that world.Tiers keeps its order.
        var data = new List<TierDescription>(world.Tiers);

        // The comparer returns -1 unless second.Position.x is below first.Position.y. Otherwise it
        // returns 0 when second.Position.y is above first.Position.x, and 1 when it is not. For
        // example, first (0,10) and second (20,30) give 20 < 10 false, so the result is -1.
        data.Sort((TierDescription first, TierDescription second) => second.Position.x < first.Position.y ?
            (second.Position.y > first.Position.x) ? 0 : 1 : -1);

        // The callback gets each tier and its index in the sorted copy. That index decides the
        // build direction and also which slot of tiers receives the result.
        await data.RubicForTask(async (x, i) =>
        {
            try
            {
                var toDown = (i < data.Count / 2);
                var tierMetadata = await x.CreateMetadata((i < data.Count / 2), profile, wowLocations, relics, storyRooms);
                tierMetadata.ToDown = toDown;
                
                // A tier that yields no biomes, or whose build throws, leaves its slot unassigned.
                // The error is logged and the other tiers still run.
                if (tierMetadata.Biomes.Length != 0)
                {
                    tiers[i] = tierMetadata;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error generation " + x.Name + " tier:");
                Debug.LogError(e);
            }
        });

        // Restore runs on the slot list before the final sort. That sort orders by Borders with
        // the same comparer shape used on Position above.
        tiers.Restore();
        tiers.Sort((TierMetadata first, TierMetadata second) => second.Borders.x < first.Borders.y ?
            (second.Borders.y > first.Borders.x) ? 0 : 1 : -1);

        result.Tiers = new TierMetadata[tiers.Count];

        for (int i = 0; i < tiers.Count; i++)
        {
            result.Tiers[i] = tiers[i];
        }

        Debug.Log(string.Join(", ", tiers.Select(x => x.Name)));

        return result;
    }

    /// <summary>
    /// Builds one tier. Borders and Name are always set, while Rooms and Biomes are set only when
    /// the tier has biomes. The three lists passed in are shared across tiers and are mutated: wow
    /// locations and relics are removed when placed here, and notCanGeneratedRooms grows with
    /// story-room handlers that may not repeat in the run.
    /// </summary>
    public static async Task<TierMetadata> CreateMetadata(this TierDescription tier,
        bool toDown,
        ProfileEntity profile,
        List<LocationDescription> wowLocations,
        List<DraggingRelicDescription> relics,
        List<StoryLocationsHandler> notCanGeneratedRooms)
    {
        var result = new TierMetadata();

        result.Borders = tier.Position;
        result.Name = tier.Name;

        IList<string> ZonesRelics = new List<string>();

        // The seed is the current millisecond, so it is one of 1000 values from 0 to 999.
        var rnd = new System.Random(DateTime.UtcNow.Millisecond);

        var biomes = new List<BiomeMetadata>();
        var locs = new ConcurrentDictionary<string, LocationDescription>();
        var rooms = new ConcurrentDictionary<string, List<LocationDescription>>();

        if (tier.Biomes is { Count: > 0 })
        {
            // Each biome description is handled on a worker thread. It registers its wow location
            // and wow rooms by biome name, then builds Weight independent biome copies. For
            // example, Weight 3 gives up to three BiomeMetadata with the same Name but separately
            // rolled rooms.
            var loop = Parallel.For(0, tier.Biomes.Count, (k) =>
            {
                if (tier.Biomes[k].WowLocation != null && tier.Biomes[k].WowLocation)
                {
                    // TryAdd keeps only one wow location per biome name, so a later description
                    // with the same biome name does not replace it.
                    locs.TryAdd(tier.Biomes[k].Biome.Name, tier.Biomes[k].WowLocation);
                }

                var roomsByType = tier.Biomes[k].WowRooms;
                if (roomsByType is { Count: > 0 })
                    rooms.TryAdd(tier.Biomes[k].Biome.Name,
                        new List<LocationDescription>(tier.Biomes[k].WowRooms));

                for (int i1 = 0; i1 < tier.Biomes[k].Weight; i1++)
                {
                    // Only descriptions with at least one RoomWeight entry produce copies. Copies
                    // whose rolled Rooms array is empty are dropped.
                    if (tier.Biomes[k].RoomWeight.Count > 0)
                    {
                        // System.Random is not thread-safe, so each copy gets its own generator
                        // seeded from the shared rnd under a lock.
                        System.Random biomeRnd;
                        lock (rnd)
                        {
                            biomeRnd = new System.Random(rnd.Next());
                        }
                        var CurrentBiome = MetadataExtentions.CreateMetadata(tier.Biomes[k], profile, tier.Name, biomeRnd);
                        if (CurrentBiome.Rooms.Length != 0)
                        {
                            // List<T> is not thread-safe, so adds are locked. The final order of
                            // biomes follows thread completion, which makes the order
                            // nondeterministic between runs even for the same seeds.
                            lock (biomes)
                            {
                                biomes.Add(CurrentBiome);
                            }
                        }
                    }
                }
            });

            while (!loop.IsCompleted)
            {
                await Task.Yield();
            }

            // StoryRooms.Count story-room attempts are made. tierGeneratedRooms stops one handler
            // from being picked twice in this tier unless it allows doubling. Attempts that
            // produce no room data are dropped.
            var rooms1 = new List<StoryRoomMetadata>();
            var tierGeneratedRooms = new List<StoryLocationsHandler>();
            for (int i = 0; i < tier.StoryRooms.Count; i++)
            {
                var generatedRoom =
                    tier.StoryRooms.CreateMetadata(profile, notCanGeneratedRooms, tierGeneratedRooms,
                        tier.Name.Equals("Down4"), rnd);
                if (generatedRoom != null && generatedRoom.RoomData != null)
                {
                    rooms1.Add(generatedRoom);
                }
            }

            result.Rooms = rooms1.ToArray();

            result.Biomes = new BiomeMetadata[biomes.Count];

            // Holds the NoteKeys of story rooms that have not been placed yet. The layout loop
            // removes a key as soon as its room gets a height.
            var currentRoomsID = new List<string>();
            for (int i = 0; i < result.Rooms.Length; i++)
            {
                if(result.Rooms[i] == null)
                    continue;
                
                currentRoomsID.Add(result.Rooms[i].NoteKey);
            }

            // A downward tier starts from Borders.y and moves toward lower heights. An upward tier
            // starts from Borders.x and moves toward higher heights.
            var startHeight = (toDown ? result.Borders.y : result.Borders.x);
            var roomsIndexes = new List<int>();

            int currentRoomPos = 0;

            int whileTriesCount = 0;
            // Each story room gets a biome index and is placed right after that biome. Every
            // attempt clears the choice and starts again. The outer loop repeats until at least
            // Rooms.Length indexes have been collected.
            while (roomsIndexes.Count < result.Rooms.Length)
            {
                whileTriesCount++;
                roomsIndexes.Clear();
                currentRoomPos = 0;

                // In the tier named "Down4", the room with NoteKey "ThisIsVeryKostilNOTCHANGE" has
                // the last biome index reserved for it before the random picks.
                if (tier.Name.Equals("Down4"))
                {
                    if (result.Rooms.FirstOrDefault(x => x.NoteKey.Equals("ThisIsVeryKostilNOTCHANGE")) != null)
                    {
                        roomsIndexes.Add(result.Biomes.Length - 1);
                    }
                }

                // currentRoomPos counts random draws across all rooms in one attempt. The for loop
                // stops early once the count reaches 100 times the room count.
                for (int i = 0; i < result.Rooms.Length && currentRoomPos < (100 * result.Rooms.Length); i++)
                {
                    var random = 0;
                    do
                    {
                        // A draw is accepted when its index is unused and far enough from the
                        // indexes already chosen. After 100 total draws the do loop runs once more
                        // and keeps the last draw without checking it.
                        random = rnd.Next(0, result.Biomes.Length);
                        currentRoomPos++;
                        if (roomsIndexes.Contains(random) || !IsFarFromPlacedRooms(random))
                            continue;
                        else
                            break;

                        // The offset of a biome is the sum of the heights of the biomes before it,
                        // each plus DistanceBetweenCaves. For example, with heights 10 and 20 and
                        // a distance of 5, index 1 has offset 15 and index 2 has offset 40. Their
                        // difference of 25 is below a Freq of 30, so index 2 would be rejected
                        // next to index 1.
                        bool IsFarFromPlacedRooms(int biomeIndex)
                        {
                            var currentBiomePos = 0;
                            for (int i1 = 0; i1 < biomeIndex; i1++)
                            {
                                currentBiomePos += biomes[i1].Size.y + tier.DistanceBetweenCaves;
                            }

                            for (int j1 = 0; j1 < roomsIndexes.Count; j1++)
                            {
                                var currentChangedBiomePos = 0;
                                for (int j2 = 0; j2 < roomsIndexes[j1]; j2++)
                                {
                                    currentChangedBiomePos += biomes[j2].Size.y + tier.DistanceBetweenCaves;
                                }

                                if (Math.Abs(currentBiomePos - currentChangedBiomePos) < tier.StoryRooms.Freq)
                                    return false;
                            }

                            return true;
                        }
                    } while (currentRoomPos < 100);

                    roomsIndexes.Add(random);
                }

                // Past 1000 attempts an error is logged on each further attempt, but the loop
                // still continues.
                if (whileTriesCount > 1000)
                {
                    Log.e("Происзошло больше 1000 попыток генерации сюжетных комнат в тире " + tier.Name);
                }
            }

            // A biome copy receives the wow location registered for its name only if the
            // location's Tag matches the copy's SizeTag and the location is still in the shared
            // list. Removing it from locs and from wowLocations means only the first matching
            // copy, in one tier only, gets it.
            for (int i = 0; i < biomes.Count; i++)
            {
                if (locs.TryGetValue(biomes[i].Name, out var value) && value != null)
                {
                    if (value.Tag == biomes[i].SizeTag && wowLocations.Contains(value))
                    {
                        biomes[i].IsContainsWowLocation = true;
                        locs.TryRemove(biomes[i].Name, out _);

                        wowLocations.Remove(value);

                        // Makes Relics.Count random draws and keeps the first relic still in the
                        // shared pool. If every draw misses, the ordered scan below takes the
                        // first available relic instead.
                        for (int k = 0; k < value.Relics.Count; k++)
                        {
                            var relic = value.Relics[rnd.Next(0, value.Relics.Count)];
                            if (relics.Contains(relic))
                            {
                                biomes[i].WowLocationRelicName = relic.Name;
                                relics.Remove(relic);
                                break;
                            }
                        }

                        if (string.IsNullOrEmpty(biomes[i].WowLocationRelicName))
                        {
                            var isGenerated = false;
                            value.Relics.RubicFor((relic, a, b) =>
                            {
                                if (isGenerated)
                                    return;
                                if (!relics.Contains(relic))
                                    return;
                                biomes[i].WowLocationRelicName = relic.Name;
                                relics.Remove(relic);
                                isGenerated = true;
                            });
                        }
                    }
                }
            }

            // For each biome name, records the room locations already used that have CanDouble
            // false. Later copies of that biome skip them, so each such location appears at most
            // once per tier.
            ConcurrentDictionary<string, List<LocationDescription>> equalRooms = new ConcurrentDictionary<string, List<LocationDescription>>();
            for (int i = 0; i < biomes.Count; i++)
            {
                // A negative RoomLocationIndex marks a copy with no room location yet. Copies that
                // hold a wow location are skipped.
                if (rooms.ContainsKey(biomes[i].Name) && !biomes[i].IsContainsWowLocation && biomes[i].RoomLocationIndex < 0)
                {
                    var availableIndexes = new List<int>();
                    for (int j = 0; j < rooms[biomes[i].Name].Count; j++)
                    {
                        if (rooms.ContainsKey(biomes[i].Name) &&
                            rooms[biomes[i].Name].Count != 0 &&
                             rooms[biomes[i].Name] != null)
                            if (!equalRooms.ContainsKey(biomes[i].Name) ||
                                !equalRooms[biomes[i].Name].Contains(rooms[biomes[i].Name][j]))
                            {
                                LocationDescription info = rooms[biomes[i].Name][j];
                                if (info.Tag == biomes[i].SizeTag)
                                {
                                    // Each candidate whose Tag matches the copy's size tag is kept
                                    // only if its own SpawnChance roll passes. One of the kept
                                    // indexes is then chosen uniformly.
                                    if (MetadataCreatingExtensions.Roll(rnd, info.SpawnChance))
                                    {
                                        availableIndexes.Add(j);
                                    }
                                }
                            }
                    }

                    if (availableIndexes.Count > 0)
                    {
                        biomes[i].RoomLocationIndex = availableIndexes[rnd.Next(0, availableIndexes.Count)];
                        if (!rooms[biomes[i].Name][biomes[i].RoomLocationIndex].CanDouble)
                        {
                            if (!equalRooms.ContainsKey(biomes[i].Name))
                            {
                                equalRooms.TryAdd(biomes[i].Name, new List<LocationDescription>() { rooms[biomes[i].Name][biomes[i].RoomLocationIndex] });
                            }
                            else equalRooms[biomes[i].Name].Add(rooms[biomes[i].Name][biomes[i].RoomLocationIndex]);
                        }
                    }
                }
            }
            
            // Assigns heights in biome order. A wow location that got a relic adds
            // AdditiveDistancePerWowLocation of gap on both sides of the biome. In the upward
            // case, a room location with CanDouble false adds the same gap.
            for (int i = 0; i < result.Biomes.Length; i++)
            {
                var notCanGenerate = biomes[i].IsContainsWowLocation && !string.IsNullOrWhiteSpace(biomes[i].WowLocationRelicName);

                if (toDown)
                {
                    // Downward example: cursor 100, height 20, distance 5, additive 3. The biome
                    // starts at 80 and the cursor moves to 75. With the extra gap the biome starts
                    // at 77 and the cursor moves to 69, leaving 3 above the biome and 8 below it.
                    result.Biomes[i] = biomes[i];
                    result.Biomes[i].StartHeight = startHeight - result.Biomes[i].Size.y;

                    startHeight = result.Biomes[i].StartHeight - tier.DistanceBetweenCaves;
                    if (notCanGenerate)
                    {
                        result.Biomes[i].StartHeight -= tier.AdditiveDistancePerWowLocation;
                        startHeight -= tier.AdditiveDistancePerWowLocation * 2;
                    }

                    // The first unplaced story room goes below this biome. The special "Down4"
                    // room is skipped unless this is the last biome. Removing i drops one
                    // occurrence of the index.
                    if (roomsIndexes.Contains(i))
                    {
                        for (int j = 0; j < result.Rooms.Length; j++)
                        {
                            if (result.Rooms[j] != null && currentRoomsID.Contains(result.Rooms[j].NoteKey))
                            {
                                if (!tier.Name.Equals("Down4") ||
                                    !result.Rooms[j].NoteKey.Equals("ThisIsVeryKostilNOTCHANGE") ||
                                    i == result.Biomes.Length - 1)
                                {
                                    result.Rooms[j].StartHeight = startHeight - result.Rooms[j].RoomData.Size.y;
                                    startHeight = result.Rooms[j].StartHeight - tier.DistanceBetweenCaves;
                                    currentRoomsID.Remove(result.Rooms[j].NoteKey);

                                    roomsIndexes.Remove(i);
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Upward example: cursor 0, height 20, distance 5, additive 3. The biome
                    // starts at 0 and the cursor moves to 25. With the extra gap the biome starts
                    // at 3 and the cursor moves to 31.
                    result.Biomes[i] = biomes[i];
                    result.Biomes[i].StartHeight = startHeight;
                    startHeight = result.Biomes[i].StartHeight + result.Biomes[i].Size.y +
                                  tier.DistanceBetweenCaves;

                    if (notCanGenerate ||
                        ((result.Biomes[i].RoomLocationIndex >= 0) &&
                        !rooms[result.Biomes[i].Name][result.Biomes[i].RoomLocationIndex].CanDouble))
                    {
                        result.Biomes[i].StartHeight += tier.AdditiveDistancePerWowLocation;
                        startHeight += tier.AdditiveDistancePerWowLocation * 2;
                    }

                    if (roomsIndexes.Contains(i))
                    {
                        for (int j = 0; j < result.Rooms.Length; j++)
                        {
                            if (result.Rooms[j] != null && currentRoomsID.Contains(result.Rooms[j].NoteKey))
                            {
                                result.Rooms[j].StartHeight = startHeight;
                                startHeight = result.Rooms[j].StartHeight + result.Rooms[j].RoomData.Size.y +
                                              tier.DistanceBetweenCaves;
                                currentRoomsID.Remove(result.Rooms[j].NoteKey);

                                roomsIndexes.Remove(i);
                                break;
                            }
                        }
                    }
                }
            }

            // Gives at most one relic to a biome copy. It finds the source BiomeDescription by
            // name and looks at zones that can hold a relic and have none yet. It tries up to
            // Length + 1 random relics of that biome that are still in the shared pool, and falls
            // back to an ordered scan. After the first zone that gets a relic, the loop stops.
            async Task CheckForGenerate(BiomeMetadata relicBiome)
            {
                BiomeDescription sourceBiome = null;
                for (int i = 0; i < tier.Biomes.Count; i++)
                {
                    if (tier.Biomes[i].Biome.Name == relicBiome.Name)
                    {
                        sourceBiome = tier.Biomes[i].Biome;
                        break;
                    }
                }

                for (int i = 0; i < relicBiome.Zones.Length; i++)
                {
                    bool isGenerated = false;
                    if (relicBiome.Zones[i] != null)
                    {
                        if (relicBiome.Zones[i].IsCanContainsRelic &&
                            string.IsNullOrWhiteSpace(relicBiome.Zones[i].RelicName))
                        {
                            var currentIndex = sourceBiome.Relics.Length;
                            // The loop does not run when the biome has no relics. currentIndex
                            // then stays equal to Length, which means nothing was found.
                            for (int j = 0; sourceBiome.Relics.Length > 0 && j <= sourceBiome.Relics.Length; j++)
                            {
                                currentIndex = rnd.Next(0, sourceBiome.Relics.Length);
                                if (relics.Contains(sourceBiome.Relics[currentIndex]))
                                {
                                    break;
                                }

                                currentIndex = sourceBiome.Relics.Length;
                            }

                            if (currentIndex < sourceBiome.Relics.Length)
                            {
                                relicBiome.IsContainsRelic = true;
                                relicBiome.Zones[i].RelicName =
                                    sourceBiome.Relics[currentIndex].Name;
                                relics.Remove(sourceBiome.Relics[currentIndex]);
                                ZonesRelics.Add(relicBiome.Zones[i].RelicName);
                                isGenerated = true;
                                break;
                            }

                            if (string.IsNullOrEmpty(relicBiome.Zones[i].RelicName) && !isGenerated)
                            {
                                var k = i;
                                sourceBiome.Relics.RubicFor((relic, a, b) =>
                                {
                                    if (isGenerated)
                                        return;

                                    if (!relics.Contains(relic))
                                        return;

                                    if (!string.IsNullOrWhiteSpace(relicBiome.Zones[k].RelicName))
                                        return;

                                    relicBiome.IsContainsRelic = true;
                                    relicBiome.Zones[k].RelicName = relic.Name;
                                    relics.Remove(relic);
                                    ZonesRelics.Add(relicBiome.Zones[i].RelicName);
                                    isGenerated = true;
                                });
                            }
                        }
                    }
                    if (isGenerated)
                        break;
                }
            }

            // Biomes are awaited one at a time, so the shared relic pool is consumed in biome
            // order.
            for (int i = 0; i < result.Biomes.Length; i++)
            {
                await CheckForGenerate(result.Biomes[i]);
            }
        }
        
        Debug.Log("Generated relics in " + result.Name + " " + string.Join(", ", ZonesRelics));
        return result;
    }

    /// <summary>
    /// Builds one biome copy in stages: room rolling, room count calculation, combining, then zone
    /// generation. It returns early with whatever was filled when no rooms are rolled or the
    /// calculated count is negative. Without a generator passed in, it seeds one from the current
    /// millisecond.
    /// </summary>
    public static BiomeMetadata CreateMetadata(this BiomeSpawnSettings biome, ProfileEntity profile, 
        string debugTierName, System.Random rnd = null)
    {
        if (rnd == null)
        {
            rnd = new System.Random(DateTime.UtcNow.Millisecond);
        }
        
        var result = new BiomeMetadata();

        result.Name = biome.Biome.Name;
        
        Debug.Log("======" + debugTierName + "======");

        MetadataCreatingExtensions.RollingRooms(biome, result, profile, debugTierName, rnd);

        if (result.Rooms.Length == 0)
        {
            return result;
        }

        var calculatedRoomsCount = MetadataCreatingExtensions.CalculateRooms(result);
        if (calculatedRoomsCount < 0)
        {
            return result;
        }

        MetadataCreatingExtensions.CombineRooms(result, calculatedRoomsCount);

        MetadataCreatingExtensions.GenerateZones(result, biome, rnd, debugTierName);

        return result;
    }
    /// <summary>
    /// Picks one story room location and builds its grid. When nothing is picked, it returns a
    /// StoryRoomMetadata with null RoomData. A handler that gets picked is always added to
    /// tierGeneratedRooms, and also to notCanGenerateRooms unless CanDoubleInRun is set.
    /// </summary>
    public static StoryRoomMetadata CreateMetadata(this StoryRoomSpawnSettings location, ProfileEntity profile, List<StoryLocationsHandler> notCanGenerateRooms, List<StoryLocationsHandler> tierGeneratedRooms, bool isKostil, System.Random rnd = null)
    {
        if (rnd == null)
        {
            rnd = new System.Random();
        }

        var result = new StoryRoomMetadata();
        
        var list = new List<StoryLocationsHandler>(location.RoomType);
        list.Sort((StoryLocationsHandler first, StoryLocationsHandler second) => first.Chance < second.Chance ? 
            1 : (first.Chance > second.Chance) ? -1 : 0);

        StoryLocationDescription room = null;
        StoryLocationsHandler currentHandler = null;

        // When isKostil is set and the profile's LastNoteKeys lack "ThisIsVeryKostilNOTCHANGE",
        // the location with that NoteKey is taken directly. If its handler was already used in
        // this tier, the normal random pick runs instead.
        if (isKostil && profile.LastNoteKeys.FirstOrDefault(x => x.Equals("ThisIsVeryKostilNOTCHANGE")) == null)
        {
            for (int i = 0; i < location.RoomType.Length; i++)
            {
                for (int j = 0; j < location.RoomType[i].Locations.Count; j++)
                {
                    if (location.RoomType[i].Locations[j].NoteKey.Equals("ThisIsVeryKostilNOTCHANGE"))
                    {
                        if (!tierGeneratedRooms.Contains(location.RoomType[i]))
                        {
                            room = location.RoomType[i].Locations[j];
                            currentHandler = location.RoomType[i];
                            break;
                        }
                        else
                        {
                            PickStoryRoom(ref rnd, ref location, ref notCanGenerateRooms, ref tierGeneratedRooms, ref profile, ref room, ref currentHandler);
                            break;
                        }
                    }
                }

                if (room)
                {
                    break;
                }
            }
        }
        else
        {
            PickStoryRoom(ref rnd, ref location, ref notCanGenerateRooms, ref tierGeneratedRooms, ref profile, ref room, ref currentHandler);
        }

        if (room != null)
        {
            result.RoomData = CreateRoom(room, rnd);
            result.NoteKey = room.NoteKey;
            result.Resource = location.Resources;
            result.ResourcesCount = location.ResourcesCounts;
            
            if (!currentHandler.CanDoubleInRun)
            {
                notCanGenerateRooms.Add(currentHandler);
            }
            tierGeneratedRooms.Add(currentHandler);

            var pos = Vector3Int.zero;
            
            // The scan runs over the full grid. Contains cells more than 4 cells from the exit
            // become FirstBlockId: a delta of (3,3) has a squared length of 18 and is converted,
            // while (4,0) has 16 and is kept. Enter cells become FirstBlockId as well.
            for (int x = 0; x < result.RoomData.Blocks.GetLength(0); x++)
            {
                for (int y = 0; y < result.RoomData.Blocks.GetLength(1); y++)
                {
                    pos.x = x;
                    pos.y = y;

                    var delta = pos - result.RoomData.ExitPos;

                    if (result.RoomData.Blocks[x, y] == ContainsBlockId && delta.sqrMagnitude > 16)
                    {
                        result.RoomData.Blocks[x, y] = FirstBlockId;
                    }

                    if (result.RoomData.Blocks[x, y] == EnterBlockId)
                    {
                        result.RoomData.Blocks[x, y] = FirstBlockId;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Makes up to 10 passes over the handlers in array order. A handler is eligible if it can
    /// double in the run, or if it is in neither used list. It must then pass its Chance roll, and
    /// one of its locations is drawn at random. That location is rejected if the profile's
    /// LastNoteKeys contain its NoteKey or its first dialog key. A null profile or key list only
    /// logs an error and accepts the location. currentHandler follows every visited handler, so it
    /// is meaningful only when room ends up non-null.
    /// </summary>
    static void PickStoryRoom(ref System.Random rnd, ref StoryRoomSpawnSettings location, ref List<StoryLocationsHandler> notCanGenerateRooms, ref List<StoryLocationsHandler> tierGeneratedRooms, ref ProfileEntity profile, ref StoryLocationDescription room, ref StoryLocationsHandler currentHandler)
    {
        for (int i = 0; i < 10; i++)
        {
            if (room != null)
                break;

            for (int j = 0; j < location.RoomType.Length; j++)
            {
                currentHandler = location.RoomType[j];
                if (location.RoomType[j].CanDoubleInRun || (!notCanGenerateRooms.Contains(location.RoomType[j]) && !tierGeneratedRooms.Contains(location.RoomType[j])))
                {
                    if (MetadataCreatingExtensions.Roll(rnd, location.RoomType[j].Chance))
                    {
                        var handlerLoc =
                            location.RoomType[j].Locations[
                                rnd.Next(location.RoomType[j].Locations.Count)];
                        var isFound = false;
                        
                        if (profile != null && profile.LastNoteKeys != null)
                        {
                            for (int k = 0; k < profile.LastNoteKeys.Count; k++)
                            {
                                if (!profile.LastNoteKeys[k].Equals(handlerLoc.NoteKey) && (handlerLoc.DialogsKeys is not {Count: > 0} ||
                                                                                             !profile.LastNoteKeys[k].Equals(handlerLoc.DialogsKeys[0].Key)))
                                    continue;

                                isFound = true;
                                break;
                            }
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("Profile is null");
                        }

                        if (!isFound)
                        {
                            room = handlerLoc;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds one room chosen uniformly from the size's Rooms. A null or empty array returns a
    /// blank RoomMetadata.
    /// </summary>
    public static RoomMetadata CreateMetadata(this BiomeDescription.RoomSize room, ProfileEntity entity, System.Random rnd = null)
    {
        if (rnd == null)
        {
            rnd = new Random();
        }

        var result = new RoomMetadata();
        if (room.Rooms == null || room.Rooms.Length <= 0)
        {
            return result;
        }

        result = CreateRoom(room.Rooms[rnd.Next(0, room.Rooms.Length)], rnd);

        return result;
    }

    /// <summary>
    /// Works on a copy of the description's grid, so the stored asset is never rewritten. Enters
    /// and Exits must be non-empty, because an index into an empty list throws.
    /// </summary>
    private static RoomMetadata CreateRoom(RoomDescription roomData, System.Random rnd = null)
    {
        if (rnd == null)
        {
            rnd = new Random();
        }

        var room = new RoomMetadata();

        room.GridName = roomData.Name;

        byte[,] currentRoom = null;
        
        CopyDimensionalArray(roomData.RoomData, ref currentRoom);

        int currentGridPos = 0;

        room.Blocks = currentRoom;
        room.Min = roomData.Min;
        room.Max = roomData.Max;
        room.Size = roomData.Size;

        Vector3Int currentEnter = roomData.Enters[rnd.Next(0, roomData.Enters.Count)];
        if (currentGridPos != 0)
            currentEnter.y = room.Size.y - currentEnter.y;

        room.EnterPos = currentEnter;

        Vector3Int currentExit = roomData.Exits[rnd.Next(0, roomData.Exits.Count)];
        if (currentGridPos != 0)
            currentExit.y = room.Size.y - currentExit.y;

        room.ExitPos = currentExit;

        // The loops are bounded by Size rather than by the array lengths, so Size must not exceed
        // the grid dimensions.
        for (int k = 0; k < room.Size.x; k++)
        {
            for (int i1 = 0; i1 < room.Size.y; i1++)
            {
                // Marker cells not used become unbreakable; only the chosen point's own cell is
                // kept.
                if (room.Blocks[k, i1] == EnterBlockId
                    && (room.EnterPos.x != k || room.EnterPos.y != i1))
                {
                    room.Blocks[k, i1] = UnbreakableBlockId;
                }
                else if (room.Blocks[k, i1] == ExitBlockId
                         && (room.ExitPos.x != k || room.ExitPos.y != i1))
                {
                    room.Blocks[k, i1] = UnbreakableBlockId;
                }
            }
        }

        return room;
    }

    /// <summary>
    /// destArray is replaced by a new array of the source's shape, and every cell is copied across.
    /// </summary>
    private static void CopyDimensionalArray(byte[,] sourceArray, ref byte[,] destArray)
    {
        int x = sourceArray.GetLength(0);
        int y = sourceArray.GetLength(1);

        destArray = new byte[x, y];

        for (int i = 0; i < x; i++)
        {
            for (int j = 0; j < y; j++)
            {
                destArray[i, j] = sourceArray[i, j];
            }
        }
    }
    /// <summary>
    /// Mirrors the grid along its second dimension. With a height of 4, destArray[i,0] takes
    /// sourceArray[i,3] and destArray[i,3] takes sourceArray[i,0].
    /// </summary>
    private static void ReflectHeightArray(byte[,] sourceArray, ref byte[,] destArray)
    {
        int x = sourceArray.GetLength(0);
        int y = sourceArray.GetLength(1);

        destArray = new byte[x, y];

        for (int i = 0; i < x; i++)
        {
            for (int j = 0; j < y; j++)
            {
                destArray[i, j] = sourceArray[i, y - 1 - j];
            }
        }
    }

    /// <summary>
    /// Fills one zone: its blocks, written into the shared blocks grid, then voids, then resources.
    /// zoneBlocks receives the zone's cells as the free-position list. Voids are generated from
    /// those free cells, and the cells they cover are removed before resources are generated. The
    /// zone can take a relic only when it allows one and more than 10 free cells remain.
    /// </summary>
    public static ZoneMetadata CreateMetadata(this ZoneDescription zone, ref byte[,] blocks,
        Vector2Int startPosition,
        Vector2Int size, BiomeDescription biome = null, string debugTierName = "", System.Random rnd = null)
    {
        var result = new ZoneMetadata();

        result.Name = zone.Name;
        result.Blocks = new BlockMetadata[zone.Block.Count];

        List<Vector2Int> zoneBlocks = new List<Vector2Int>();
        
        MetadataCreatingExtensions.GenerateBlocks(result, zone, ref blocks, startPosition, size, out zoneBlocks, biome);

        result.Resources = new ResourceMetadata[]
        {
            new ResourceMetadata() { Name = "BaseRes" },
            new ResourceMetadata() { Name = "RareRes" }
        };
        result.Voids = new VoidMetadata();

        var start = (Vector3Int)startPosition;
        var currentFreeBlocks = new List<Vector3Int>();
        for (int i = 0; i < zoneBlocks.Count; i++)
        {
            currentFreeBlocks.Add((Vector3Int)zoneBlocks[i]);
        }

        ClusterGeneratorVisitor visitor = new ClusterGeneratorVisitor(start, null);

        for (int i = 0; i < zone.Voids.Count; i++)
        {
            MetadataCreatingExtensions.GenerateVoids(result, zone, start, currentFreeBlocks, zone.Voids[i], visitor);
        }

        // When a biome is given, its base and rare resource types are written into the
        // ZoneDescription itself. That change persists on the shared description after this call.
        if (biome)
        {
            if (zone.Resources.Count > 0)
            {
                zone.Resources[0].Description = biome.BaseResType;
                result.Resources[0].Tag = biome.BaseResType.ResourceTag;
            }

            if (zone.Resources.Count > 1)
            {
                zone.Resources[1].Description = biome.RareResType;
                result.Resources[1].Tag = biome.RareResType.ResourceTag;
            }
        }

        if (result.Voids?.Positions is { Count: > 0 })
        {
            for (int i = 0; i < currentFreeBlocks.Count; i++)
            {
                for (int j = 0; j < result.Voids.Positions.Count; j++)
                {
                    if (currentFreeBlocks[i] == (Vector3Int)result.Voids.Positions[j])
                    {
                        // After RemoveAt the next cell shifts into index i, so i is decremented to
                        // check that cell again.
                        currentFreeBlocks.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < zone.Resources.Count; i++)
        {
            // A resource is skipped if it has no description, or if the zone's
            // MinDistanceFromEnterPoint is at least as wide as the zone.
            if (!zone.Resources[i].Description || zone.MinDistanceFromEnterPoint >= size.x)
                continue;

            MetadataCreatingExtensions.GenerateResources(result, i, zone, start, currentFreeBlocks, zone.Resources[i], visitor, debugTierName + biome.Name);
        }

        result.IsCanContainsRelic = zone.IsCanPlacingRelic && currentFreeBlocks.Count > 10;

        return result;
    }

    public static void SetLoad(string title, float progress)
    {
    }
}
