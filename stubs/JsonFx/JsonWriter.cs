// Stands in for JsonFx.Json's JsonWriter: writes dictionaries, lists and plain values as JSON text
// (the MiniJSON stand-in's writer does the writing).
namespace JsonFx.Json
{
    public class JsonWriter
    {
        public static string Serialize(object value)
        {
            return MiniJSON.Json.Serialize(value);
        }
    }
}
