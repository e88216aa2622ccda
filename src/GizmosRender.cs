using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug drawing of named shapes for level generation and the AI, kept while they are shown.
/// </summary>
public class GizmosRender : MonoBehaviour
{
    private readonly Dictionary<string, (Vector3 Center, float Radius, Color Color)> Circles =
        new Dictionary<string, (Vector3 Center, float Radius, Color Color)>();

    /// <summary>
    /// Marked cells per key; a key's cells are dropped together by ClearTempGizmos.
    /// </summary>
    private readonly Dictionary<string, List<(Vector3Int Cell, Vector3 Size, Color Color)>> TempTilemapGizmos =
        new Dictionary<string, List<(Vector3Int Cell, Vector3 Size, Color Color)>>();

    /// <summary>
    /// Texts per key, each at its position; SetText keeps one text per key object.
    /// </summary>
    private readonly Dictionary<object, List<(Vector3 Position, string Text)>> Texts =
        new Dictionary<object, List<(Vector3 Position, string Text)>>();

    private WorldEntity World;

    public void SetWorld(WorldEntity world)
    {
        World = world;
    }

    public void AddCircle(string key, Vector3 center, float radius, Color color)
    {
        Circles[key] = (center, radius, color);
    }

    public void RemoveCircle(string key)
    {
        Circles.Remove(key);
    }

    public void AddTempTilemapGizmos(string key, Vector3Int cell, Vector3 size, Color color)
    {
        lock (TempTilemapGizmos)
        {
            if (!TempTilemapGizmos.TryGetValue(key, out var cells))
            {
                TempTilemapGizmos.Add(key, cells = new List<(Vector3Int Cell, Vector3 Size, Color Color)>());
            }

            cells.Add((cell, size, color));
        }
    }

    public void ClearTempGizmos(string key)
    {
        lock (TempTilemapGizmos)
        {
            TempTilemapGizmos.Remove(key);
        }
    }

    public void AddText(string key, Vector3 position, string text)
    {
        lock (Texts)
        {
            if (!Texts.TryGetValue(key, out var texts))
            {
                Texts.Add(key, texts = new List<(Vector3 Position, string Text)>());
            }

            texts.Add((position, text));
        }
    }

    public void SetText(object key, Vector3 position, string text)
    {
        lock (Texts)
        {
            Texts[key] = new List<(Vector3 Position, string Text)> { (position, text) };
        }
    }

    /// <summary>
    /// Drops every cell mark and text; circles belong to the AI and stay.
    /// </summary>
    public void Clear()
    {
        lock (TempTilemapGizmos)
        {
            TempTilemapGizmos.Clear();
        }

        lock (Texts)
        {
            Texts.Clear();
        }
    }
}
