// Stand-in for UnityEngine's Camera (UnityEngine.CoreModule): only what src/ uses.
namespace UnityEngine
{
    // An orthographic camera looking along its forward axis; the projection follows its transform,
    // orthographicSize, rect and the screen size. Nothing is drawn.
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        // Normalised viewport rectangle on the screen.
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // The first enabled camera tagged "MainCamera". A camera is an engine component: it counts from the moment its
        // object is active, before the scripts of a loading scene get their Awake (a SceneContext resolves in its Awake).
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.gameObject.activeInHierarchy && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        // The camera being rendered right now: nothing renders in the stand-in, so there is none.
        public static Camera current => null;

        private float PixelWidth => Screen.width * rect.width;

        private float PixelHeight => Screen.height * rect.height;

        private float HalfWidth => orthographicSize * (PixelHeight > 0f ? PixelWidth / PixelHeight : 1f);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / (2f * HalfWidth) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var local = new Vector3((position.x - 0.5f) * 2f * HalfWidth, (position.y - 0.5f) * 2f * orthographicSize, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var viewport = WorldToViewportPoint(position);
            return new Vector3(rect.x * Screen.width + viewport.x * PixelWidth, rect.y * Screen.height + viewport.y * PixelHeight, viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var viewport = new Vector3((position.x - rect.x * Screen.width) / PixelWidth, (position.y - rect.y * Screen.height) / PixelHeight, position.z);
            return ViewportToWorldPoint(viewport);
        }
    }
}
