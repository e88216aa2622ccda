/// <summary>
/// One generated story room: its layout, note key, the resources left in it and its height.
/// </summary>
public class StoryRoomMetadata
{
    public RoomMetadata RoomData;
    public string NoteKey;
    /// <summary>
    /// Pairs by index with ResourcesCount.
    /// </summary>
    public DraggingResourceDescription[] Resource;
    public int[] ResourcesCount;
    public int StartHeight;
}
