/*
 * An empty subclass of Tag that adds no members.
 */
using Balance;
using Sirenix.OdinInspector;

public class BranchTag : Tag
{
}
