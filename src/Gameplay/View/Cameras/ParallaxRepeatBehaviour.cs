/*
 * Keeps a repeating step value for a sprite: each frame StartPos shifts by one sprite height when
 * the main camera's x, scaled by 1 - ParallaxFactor, is more than half a height away.
 */
using UnityEngine;

namespace Gameplay.View.Cameras
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class ParallaxRepeatBehaviour : MonoBehaviour
    {
        [SerializeField] private float ParallaxFactor;

        private float Length;
        private float StartPos;
        private Transform Camera;

        void Start()
        {
            Camera = UnityEngine.Camera.main.transform;
            StartPos = transform.position.y;
            Length = GetComponent<SpriteRenderer>().bounds.size.y;
        }

        void Update()
        {
            var tempCameraPosition = Camera.position.x * (1 - ParallaxFactor);
            // At most one step per frame: with Length 10 and StartPos 0, a scaled value of 6 moves
            // StartPos to 10.
            if (tempCameraPosition > StartPos + Length / 2)
            {
                StartPos += Length;
            }
            else if (tempCameraPosition < StartPos - Length / 2)
            {
                StartPos -= Length;
            } 
        }
    }
}
