// Stand-in for a SmartFox 2X server process: runs the GameServer stand-in on 127.0.0.1 until killed.
// Usage: SfsServer [port]   (default port 9933)
using System;
using System.Threading;

namespace SfsServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 9933;
            GameServer server = new GameServer(port);
            server.Start();
            Console.WriteLine("Server stand-in listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
