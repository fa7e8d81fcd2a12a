using System;
using System.Runtime.CompilerServices;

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
    }
}
