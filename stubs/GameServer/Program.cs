// Stand-in of the game's server (HTTP API and battle socket) on 127.0.0.1.
using System;
using System.Threading;

namespace GameServer
{
  public static class Program
  {
    /// <summary>Usage: GameServer [port [polls]]: polls, the queue's wait before a match against a player (default 3). Serves until Ctrl+C.</summary>
    public static int Main(string[] args)
    {
      int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
      using (var server = new Server(port))
      {
        if (args.Length > 1) server.QueueWait = int.Parse(args[1]);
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
