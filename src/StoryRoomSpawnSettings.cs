/*
 * Configures story room spawning with room types, a count, a frequency, resource descriptions and
 * a separate array of integer resource counts.
 */
using System;

[Serializable]
public struct StoryRoomSpawnSettings
{
	public StoryLocationsHandler[] RoomType;
	public int Count;
	public int Freq;
	public DraggingResourceDescription[] Resources;
	public int[] ResourcesCounts;
}
