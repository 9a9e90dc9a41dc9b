// Stand-in for the Amplitude Unity SDK: events and revenue are recorded in Amplitude.Events instead of being sent.
using System.Collections.Generic;

public class Amplitude
{
    /// <summary>
    /// Every logged event with its properties, in order; revenue is logged as "revenue".
    /// </summary>
    public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events =
        new List<KeyValuePair<string, IDictionary<string, object>>>();

    public bool logging;

    public string ApiKey { get; private set; }

    public void init(string apiKey)
    {
        ApiKey = apiKey;
    }

    public void logEvent(string eventType)
    {
        logEvent(eventType, null);
    }

    public void logEvent(string eventType, IDictionary<string, object> eventProperties)
    {
        Events.Add(new KeyValuePair<string, IDictionary<string, object>>(eventType, eventProperties));
    }

    public void logRevenue(string productId, int quantity, double price)
    {
        logEvent("revenue", new Dictionary<string, object>
        {
            { "productId", productId }, { "quantity", quantity }, { "price", price }
        });
    }
}
