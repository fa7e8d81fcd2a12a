using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;

namespace Egg.Tests
{
    /// <summary>
    /// The servers the game talks to, started before any test runs: the game reaches them through HTTP_PROXY,
    /// which is read once, when the first request goes out.
    /// </summary>
    public static class Backend
    {
        public static global::Servers.GameServer Game { get; private set; }
        public static global::Servers.Proxy Proxy { get; private set; }

        [ModuleInitializer]
        internal static void Start()
        {
            Game = new global::Servers.GameServer();
            Proxy = global::Servers.Program.Start(0, Game);
            Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + Proxy.Port);
        }

        /// <summary>Runs the game until the condition holds (false after the real-time limit).</summary>
        public static bool Until(Func<bool> done, double seconds = 5)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                Engine.Step();
                Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Runs the game until the proxy has answered a request (e.g. "api.backend.example GET /ghosts/G1.ggg 404"), then a little longer.</summary>
        public static bool Served(string request)
        {
            bool served = Until(() => Array.IndexOf(Proxy.Log.ToArray(), request) >= 0);
            Until(() => false, 0.1);
            return served;
        }
    }
}
