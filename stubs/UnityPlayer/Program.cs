// Stand-in for the Unity player: the program's start. Filled by the engine stand-in's work.
namespace UnityPlayer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            return 0;
        }
    }
}
