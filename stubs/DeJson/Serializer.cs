// Stands in for DeJson's Serializer: writes dictionaries, lists and plain values as JSON text
// (the MiniJSON stand-in's writer does the writing). src/ imports DeJson and calls nothing of it.
namespace DeJson
{
    public class Serializer
    {
        public static string Serialize(object obj)
        {
            return MiniJSON.Json.Serialize(obj);
        }
    }
}
