// Stand-in for the Steamworks client API (Steamworks.SteamClient), not the library's code.
// Steam is not running here: Init fails by throwing, and there is never a valid connection.
using System;

namespace Steamworks
{
    public static class SteamClient
    {
        public static bool IsValid
        {
            get { return false; }
        }

        public static bool IsLoggedOn
        {
            get { return false; }
        }

        public static void Init(uint appid, bool asyncCallbacks)
        {
            throw new Exception("Steam is not running (app id " + appid + ")");
        }

        public static void Shutdown()
        {
        }
    }
}
