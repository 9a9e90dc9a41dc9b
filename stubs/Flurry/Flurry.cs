// Stand-in for the Flurry analytics plugin (the Flurry class of the Analytics namespace; its enums are in the client's src/Analytics/Analytics.cs): session starts are taken and dropped.
namespace Analytics
{
    public sealed class Flurry
    {
        public static Flurry Instance { get; } = new Flurry();

        public void StartSession(string apiKeyIos, string apiKeyAndroid)
        {
        }
    }
}
