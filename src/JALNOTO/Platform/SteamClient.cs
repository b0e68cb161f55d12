/*
 * Keeps a Steam client connection for the game's lifetime. The object survives scene loads, starts
 * Steam once with the demo or full-game app id depending on SystemService.runAsDemo, and shuts
 * Steam down when disabled.
 */
using System;
using Steamworks;
using UnityEngine;
using JALNERO;
using JALNERO.Sys;

namespace JALNOTO.Platform
{
    public class SteamClient : MonoBehaviour
    {
        // Steam app ids of the demo and of the full game
        private const uint DemoAppId = 0u;
        private const uint FullGameAppId = 0u;

        void Start()
        {
            DontDestroyOnLoad(this.gameObject);

            if (!Steamworks.SteamClient.IsValid)
            {
                try
                {
                    if (Service<SystemService>.GetInstance().runAsDemo())
                    {
                        Steamworks.SteamClient.Init(DemoAppId, true);
                    }
                    else
                    {
                        Steamworks.SteamClient.Init(FullGameAppId, true);
                    }
                }
                catch (System.Exception e)
                {
                    // The failure is logged but not rethrown, so the game keeps running without
                    // Steam.
                    Debug.LogError($"Unable to connect to Steam: {e.Message}");
                }
            }
        }

        void OnDisable()
        {
            Steamworks.SteamClient.Shutdown();
        }
    }
}
