/*
 * Follows the injected player's hero plus Offset; without a player or hero, the position is just
 * Offset.
 */
using UnityEngine;

namespace Gameplay
{
    public class PlayerCameraDescription : CameraDescriptionBase
    {
        [SerializeField] private Vector2 Offset;

        private PlayerEntity View;

        public void Inject(PlayerEntity view) { View = view; }
        public override Vector2 CameraPosition => (View?.HeroEntity?.Position ?? Vector2.zero) + Offset;
    }
}
