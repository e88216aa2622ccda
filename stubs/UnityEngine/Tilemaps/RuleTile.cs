// Stand-in for RuleTile of the 2D Tilemap Extras package: only what src/ (SiblingTileRule) uses.
// No rule list: the tile shows its default sprite, and RuleMatch answers the This / NotThis neighbour test.
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    public class RuleTile : TileBase
    {
        public Sprite m_DefaultSprite;

        public class TilingRule
        {
            public class Neighbor
            {
                public const int This = 1;
                public const int NotThis = 2;
            }
        }

        public override bool StartUp(Vector3Int position, ITilemap tilemap, GameObject instantiatedGameObject)
        {
            return true;
        }

        public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
        {
            tileData.sprite = m_DefaultSprite;
        }

        // Whether a neighbour tile satisfies the rule value: This wants this tile, NotThis any other; anything else matches.
        public virtual bool RuleMatch(int neighbor, TileBase other)
        {
            switch (neighbor)
            {
                case TilingRule.Neighbor.This: return other == this;
                case TilingRule.Neighbor.NotThis: return other != this;
            }
            return true;
        }
    }
}
