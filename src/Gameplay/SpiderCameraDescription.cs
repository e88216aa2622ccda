/*
 * Follows the injected spider's position plus Offset; Inject must run before CameraPosition is
 * read.
 */
using UnityEngine;

namespace Gameplay
{
    public class SpiderCameraDescription : CameraDescriptionBase
    {
        [SerializeField] private Vector2 Offset;

        private SpiderEntity Spider;

        public void Inject(SpiderEntity spider)
        {
            Spider = spider;
        }
        public override Vector2 CameraPosition => Spider.Position + Offset;
    }
}
