// The start: does the engine's part (paths, scene builders, frames, keyboard from stdin) and no more.
using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Debug.Log("player: no scenes yet");
            return 0;
        }
    }
}
