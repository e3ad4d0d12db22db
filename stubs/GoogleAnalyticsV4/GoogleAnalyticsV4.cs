// Stand-in for the Google Analytics V4 plug-in (GoogleAnalyticsV4, EventHitBuilder). Hits go nowhere.
/// <summary>Hits go nowhere, so what they would carry is not kept.</summary>
public class EventHitBuilder
{
    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        return this;
    }

    public EventHitBuilder SetCustomDimension(int dimensionNumber, string value)
    {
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
