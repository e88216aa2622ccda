using UnityEngine;

/// <summary>
/// A menu that closes when cancel reaches a group whose selected element did not consume it.
/// </summary>
public interface IClosableMenu
{
    void Close();
    GameObject gameObject { get; }
}
