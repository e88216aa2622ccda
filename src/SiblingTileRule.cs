/*
 * Rule tile that treats listed sibling tiles as itself when matching neighbours and shows a fog
 * sprite while hidden. Both behaviours are active only outside editor edit mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu]
public class SiblingTileRule : RuleTile
{
    public bool IsAlwaysVisible;
    public Sprite FogSprite;
    public List<TileBase> Siblings = new List<TileBase>();
    /// <summary>
    /// This field lives on the tile asset, so every cell using the asset shares one value; StartUp
    /// resets it from IsAlwaysVisible.
    /// </summary>
    public bool IsVisible;

    public override bool StartUp(Vector3Int position, ITilemap tilemap, GameObject instantiatedGameObject)
    {
        IsVisible = IsAlwaysVisible;
        return base.StartUp(position, tilemap, instantiatedGameObject);
    }

    public override bool RuleMatch(int neighbor, TileBase other)
    {
        // True in a built player or in Play mode; in the editor outside Play mode, the base rules
        // apply.
        if (!Application.isEditor || Application.isPlaying)
        {
            switch (neighbor)
            {
                // This matches the tile itself or any sibling; NotThis is its exact negation.
                case TilingRule.Neighbor.This: return other == this || Siblings.Contains(other);
                case TilingRule.Neighbor.NotThis: return other != this && !Siblings.Contains(other);
            }
        }
        return base.RuleMatch(neighbor, other);
    }

    public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
    {
        base.GetTileData(position, tilemap, ref tileData);
        // The fog sprite replaces the base result only when the tile is neither always visible nor
        // marked visible.
        if (!IsAlwaysVisible && !IsVisible)
        {
            if (!Application.isEditor || Application.isPlaying)
            {
                tileData.sprite = FogSprite;
            }
        }
    }
}
