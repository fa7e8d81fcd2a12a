// Stand-in for the game's servers: starts the game's server and the build-expiry server behind one proxy on 127.0.0.1.
using System;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        /// <summary>Usage: GameServer [port] (default 8080); runs until stopped.</summary>
        public static void Main(string[] args)
        {
            Proxy proxy = Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
            Console.WriteLine("Serving " + GameServer.Host + " and " + LicenceServer.Host + ": HTTP_PROXY=http://127.0.0.1:" + proxy.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public static Proxy Start(int port, GameServer game = null)
        {
            return new Proxy()
                .Serve(GameServer.Host, (game ?? new GameServer()).Answer)
                .Serve(LicenceServer.Host, new LicenceServer().Answer)
                .Start(port);
        }
    }
}
