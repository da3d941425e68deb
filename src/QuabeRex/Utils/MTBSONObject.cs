namespace QuabeRex.Utils
{
    /// <summary>
    /// A value inside a parsed MTBSON buffer: the parser that reads it and the offset of its type
    /// byte. defaultValue stands for a value that is absent (no data, a missing key or index).
    /// </summary>
    public class MTBSONObject
    {
        public static readonly MTBSONObject defaultValue = new MTBSONObject(null, -1);

        private readonly MTBSON.Parser _parser;
        private readonly int _offset;

        public MTBSONObject(MTBSON.Parser parser, int offset)
        {
            _parser = parser;
            _offset = offset;
        }
    }
}
