/// <summary>
/// A cell of a dungeon branch that the fog reveals; the fog passes through transparent cells.
/// </summary>
public interface IDungeonTileEntity
{
    bool IsTransparent { get; }

    void ShowBlockResource();
}
