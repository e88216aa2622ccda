using System.Collections.Generic;

/// <summary>
/// An ability that keeps carried items alive in the level.
/// </summary>
public interface ICarriedItemsContainer
{
    List<ICarriedItem> CarriedItems { get; }
}
