// Stand-in for the Amplitude Unity SDK: events and revenue are taken and dropped.
using System.Collections.Generic;

public class Amplitude
{
    public bool logging;

    public void init(string apiKey)
    {
    }

    public void logEvent(string eventType)
    {
        logEvent(eventType, null);
    }

    public void logEvent(string eventType, IDictionary<string, object> eventProperties)
    {
    }

    public void logRevenue(string productId, int quantity, double price)
    {
    }
}
