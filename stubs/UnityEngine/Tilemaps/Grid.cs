// Stand-in for UnityEngine's Grid (UnityEngine.GridModule): only what src/ and the other stand-ins use.
namespace UnityEngine
{
    public class Grid : GridLayout
    {
        public Vector3 cellSize { get; set; } = new Vector3(1f, 1f, 0f);

        internal override Grid LayoutGrid => this;
    }
}
