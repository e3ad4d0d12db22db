// Stand-in for the Google Analytics V4 plug-in (GoogleAnalyticsV4, EventHitBuilder). Hits are built
// as asked but go nowhere.
using System.Collections.Generic;

public class EventHitBuilder
{
    public string EventCategory { get; private set; }
    public string EventAction { get; private set; }
    public Dictionary<int, string> CustomDimensions { get; } = new Dictionary<int, string>();

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        this.EventCategory = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        this.EventAction = eventAction;
        return this;
    }

    public EventHitBuilder SetCustomDimension(int dimensionNumber, string value)
    {
        this.CustomDimensions[dimensionNumber] = value;
        return this;
    }
}

public class GoogleAnalyticsV4
{
    public void StartSession()
    {
    }

    public void LogEvent(EventHitBuilder builder)
    {
    }

    public void LogScreen(string title)
    {
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
    }
}
