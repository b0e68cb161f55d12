// Stand-in for the Steamworks screenshot API (Steamworks.SteamScreenshots), not the library's
// code. Without a Steam connection nothing is published.
namespace Steamworks
{
    public static class SteamScreenshots
    {
        public static void AddScreenshot(string filename, string thumbnail, int width, int height)
        {
        }
    }
}
