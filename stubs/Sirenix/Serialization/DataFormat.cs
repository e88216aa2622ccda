// Stand-in for Odin Serializer's DataFormat (Sirenix.Serialization). The stand-in writes JSON text for every format.
namespace Sirenix.Serialization
{
    public enum DataFormat
    {
        Binary = 0,
        JSON = 1,
        Nodes = 2
    }
}
