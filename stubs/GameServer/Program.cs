// Stand-in of the game's server (HTTP API and battle socket) on 127.0.0.1.
using System;
using System.Threading;

namespace GameServer
{
  public static class Program
  {
    /// <summary>Usage: GameServer [port]. Serves until Ctrl+C.</summary>
    public static int Main(string[] args)
    {
      int port = args.Length > 0 ? int.Parse(args[args.Length - 1]) : 8080;
      using (var server = new Server(port))
      {
        server.Start();
        Console.WriteLine("GameServer: http://127.0.0.1:" + server.HttpPort + "/ and battles on 127.0.0.1:" + server.BattlePort + " (Ctrl+C stops)");
        var stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        stop.WaitOne();
      }
      return 0;
    }
  }
}
