// Stand-in for UnityEngine.Assertions (UnityEngine.CoreModule): src/ imports the namespace and uses nothing from it.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
