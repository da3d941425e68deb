// Stands in for JsonFx.Json's JsonReader: reads JSON text into dictionaries, lists and plain values
// (the MiniJSON stand-in's reader does the parsing).
namespace JsonFx.Json
{
    public class JsonReader
    {
        public static object Deserialize(string value)
        {
            return MiniJSON.Json.Deserialize(value);
        }
    }
}
