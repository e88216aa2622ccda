/*
 * An empty subclass of Tag that adds no members.
 */
using Balance;

public class TurretInputTag : Tag
{
}
