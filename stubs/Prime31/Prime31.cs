// Stand-in for the Prime31 plug-ins: Flurry analytics (events go nowhere) and the JSON extension
// methods (handed on to System.Text.Json).
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Prime31
{
    public static class FlurryAnalytics
    {
        public static void startSession(string apiKey, bool enableCrashReporting)
        {
        }

        public static void logEvent(string eventName, bool isTimed)
        {
        }

        public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
        {
        }
    }

    public static class JsonExtensions
    {
        public static string toJson(this IDictionary obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType());
        }
    }
}
