// Stand-in of the game's server (HTTP API and battle socket) on 127.0.0.1.
namespace GameServer
{
  public static class Program
  {
    public static int Main(string[] args)
    {
      return 0;
    }
  }
}
