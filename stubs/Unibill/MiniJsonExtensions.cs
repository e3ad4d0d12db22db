// Stand-in for Unibill's MiniJSON helpers (Unibill.Impl): dictionaries to JSON text and back,
// handed on to System.Text.Json. Objects read back as Dictionary<string, object>, arrays as
// List<object>, whole numbers as long, other numbers as double.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Unibill.Impl
{
    public static class MiniJsonExtensions
    {
        public static string toJson(this IDictionary obj)
        {
            return JsonSerializer.Serialize(obj, obj.GetType());
        }

        public static Dictionary<string, object> hashtableFromJson(this string json)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return ToObject(document.RootElement) as Dictionary<string, object>;
            }
        }

        private static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    return element.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(ToObject).ToList();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long whole;
                    return element.TryGetInt64(out whole) ? (object)whole : element.GetDouble();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return element.GetBoolean();
                default:
                    return null;
            }
        }
    }
}
