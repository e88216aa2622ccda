using System;

/// <summary>
/// One vein recipe that a zone grows with the cluster generators: how many clusters it is split
/// into.
/// </summary>
[Serializable]
public abstract class LevelVeinData
{
    public int VeinsCount = 1;
}
