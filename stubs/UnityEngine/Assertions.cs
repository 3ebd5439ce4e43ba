// Stand-in for UnityEngine.Assertions: imported by the game, nothing in it is used.
namespace UnityEngine.Assertions
{
    internal static class Unused { }
}
