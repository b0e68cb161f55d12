// Stand-in for the mod.io plugin's ModIO.ModIOUnity, Result and SubscribedMod (not the plugin's
// code). No mod server is reached: initialising succeeds locally, no user is authenticated and
// no mods are subscribed.
using System;

namespace ModIO
{
    public struct Result
    {
        private bool succeeded;
        public string message;

        public Result(bool succeeded, string message)
        {
            this.succeeded = succeeded;
            this.message = message;
        }

        public bool Succeeded()
        {
            return succeeded;
        }
    }

    public enum SubscribedModStatus
    {
        Installed
    }

    public struct SubscribedMod
    {
        public SubscribedModStatus status;
        public string directory;
    }

    public static class ModIOUnity
    {
        private static bool initialized;

        public static bool IsInitialized()
        {
            return initialized;
        }

        public static Result InitializeForUser(string userProfileIdentifier)
        {
            initialized = true;
            return new Result(true, "");
        }

        public static void IsAuthenticated(Action<Result> callback)
        {
            if (callback != null)
            {
                callback(new Result(false, "No mod.io user is signed in"));
            }
        }

        public static SubscribedMod[] GetSubscribedMods(out Result result)
        {
            result = new Result(true, "");
            return new SubscribedMod[0];
        }
    }
}
