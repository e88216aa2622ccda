/*
 * A Tag subclass that adds only a public integer field, RoomCount.
 */
using Balance;
using Sirenix.OdinInspector;

public class RoomSizeTag : Tag
{
    public int RoomCount;
}
