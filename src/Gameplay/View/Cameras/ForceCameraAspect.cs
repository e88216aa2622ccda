/*
 * Every frame, shrinks the main camera's viewport rectangle so it keeps the aspect of Resolution,
 * centred on screen.
 */
using UnityEngine;

namespace Gameplay.View.Cameras
{
    public class ForceCameraAspect : MonoBehaviour
    {
        [SerializeField] private Vector2 Resolution = new Vector2(1920, 1080);
        private Vector2 Center = Vector2.one / 2f;
        private Camera MainCamera;
        private Vector2 ResViewport = new Vector2();
        private Rect Rect;

        void Start()
        {
            MainCamera = Camera.main;
            Rect = new();
            Rect.center = new Vector2(0.5f, 0.5f);            
        }
        void Update()
        {
            ResViewport.x = Screen.width;
            ResViewport.y = Screen.height;
            Vector2 ResNormalized = Resolution / ResViewport;
            // Dividing by the larger ratio makes that axis fill the screen: a 1920x1080 target on
            // a 2560x1080 screen gives (0.75, 1), a centred pillarbox.
            Vector2 ResNormalizedReversedToMinAxis = ResNormalized / Mathf.Max(ResNormalized.x, ResNormalized.y);
            Rect.size = ResNormalizedReversedToMinAxis;
            Rect.center = Center;
            MainCamera.rect = Rect;
        }
    }
}
