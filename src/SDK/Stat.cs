/*
 * A stat is a plain tag type, used as the key for cached integer stat values.
 */
namespace SDK
{
    public class Stat : Balance.Tag
    {
    }
}
