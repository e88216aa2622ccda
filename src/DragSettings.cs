using System;

/// <summary>
/// How an item behaves while it is dragged; kept by the bomb description.
/// </summary>
[Serializable]
public class DragSettings
{
}
