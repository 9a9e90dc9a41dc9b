// The start: plays Unity's part for the client.
namespace Example
{
  public static class Program
  {
    public static int Main(string[] args)
    {
      return 0;
    }
  }
}
