using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace QuabeRex.Utils
{
    /// <summary>
    /// JSON text to MTJSONObject and back. Parsed numbers are int when whole and in int range,
    /// long when whole and larger, double otherwise.
    /// </summary>
    public static class MTJSON
    {
        /// <summary>
        /// Null or empty text gives null. Malformed text throws a FormatException when strict is
        /// set and gives null otherwise.
        /// </summary>
        public static MTJSONObject Deserialize(string json, bool strict = false)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                Parser parser = new Parser(json);
                MTJSONObject value = parser.ParseValue();
                parser.SkipWhite();
                if (!parser.AtEnd)
                {
                    throw new FormatException("JSON: text after the value at " + parser.Position);
                }
                return value;
            }
            catch (FormatException)
            {
                if (strict) throw;
                return null;
            }
        }

        /// <summary>
        /// JSON text of an MTJSONObject, dictionary, list, array, string, number, bool or null.
        /// escapeUnicode writes every non-ASCII char as \uXXXX; pretty breaks lines and indents.
        /// </summary>
        public static string Serialize(object obj, bool escapeUnicode = false, bool pretty = false)
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, obj, escapeUnicode, pretty, 0);
            return sb.ToString();
        }

        #region Write

        private static void Write(StringBuilder sb, object value, bool escapeUnicode, bool pretty, int depth)
        {
            MTJSONObject json = value as MTJSONObject;
            if (json != null)
            {
                value = json.o;
            }
            if (value == null)
            {
                sb.Append("null");
            }
            else if (value is string || value is char)
            {
                WriteString(sb, value.ToString(), escapeUnicode);
            }
            else if (value is bool)
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (value is float)
            {
                sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is double)
            {
                sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is Enum)
            {
                sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (value is IConvertible)
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (value is IDictionary)
            {
                IDictionary map = (IDictionary)value;
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in map)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    NewLine(sb, pretty, depth + 1);
                    WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture), escapeUnicode);
                    sb.Append(pretty ? ": " : ":");
                    Write(sb, entry.Value, escapeUnicode, pretty, depth + 1);
                }
                if (!first) NewLine(sb, pretty, depth);
                sb.Append('}');
            }
            else if (value is IEnumerable)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first) sb.Append(',');
                    first = false;
                    NewLine(sb, pretty, depth + 1);
                    Write(sb, item, escapeUnicode, pretty, depth + 1);
                }
                if (!first) NewLine(sb, pretty, depth);
                sb.Append(']');
            }
            else
            {
                WriteString(sb, value.ToString(), escapeUnicode);
            }
        }

        private static void NewLine(StringBuilder sb, bool pretty, int depth)
        {
            if (pretty)
            {
                sb.Append('\n');
                sb.Append(' ', depth * 2);
            }
        }

        private static void WriteString(StringBuilder sb, string str, bool escapeUnicode)
        {
            sb.Append('"');
            foreach (char c in str)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ' || (escapeUnicode && c > 0x7E))
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        #endregion

        #region Parser

        private sealed class Parser
        {
            private readonly string _text;
            private int _pos;

            public Parser(string text)
            {
                _text = text;
            }

            public int Position { get { return _pos; } }

            public bool AtEnd { get { return _pos >= _text.Length; } }

            public void SkipWhite()
            {
                // A byte-order mark left at the start of a file read as text counts as space.
                while (_pos < _text.Length && (char.IsWhiteSpace(_text[_pos]) || _text[_pos] == '\uFEFF'))
                {
                    _pos++;
                }
            }

            public MTJSONObject ParseValue()
            {
                SkipWhite();
                if (AtEnd) throw Error("value expected");
                char c = _text[_pos];
                switch (c)
                {
                    case '{': return ParseDict();
                    case '[': return ParseList();
                    case '"': return new MTJSONObject(ParseString());
                    case 't': Expect("true"); return new MTJSONObject(true);
                    case 'f': Expect("false"); return new MTJSONObject(false);
                    case 'n': Expect("null"); return new MTJSONObject();
                    default:
                        if (c == '-' || (c >= '0' && c <= '9')) return new MTJSONObject(ParseNumber());
                        throw Error("unexpected '" + c + "'");
                }
            }

            private MTJSONObject ParseDict()
            {
                MTJSONObject json = MTJSONObject.CreateDict();
                _pos++;
                SkipWhite();
                if (Peek() == '}')
                {
                    _pos++;
                    return json;
                }
                while (true)
                {
                    SkipWhite();
                    if (Peek() != '"') throw Error("key expected");
                    string key = ParseString();
                    SkipWhite();
                    if (Peek() != ':') throw Error("':' expected");
                    _pos++;
                    json.dict[key] = ParseValue();
                    SkipWhite();
                    char c = Peek();
                    _pos++;
                    if (c == '}') return json;
                    if (c != ',') throw Error("',' or '}' expected");
                }
            }

            private MTJSONObject ParseList()
            {
                MTJSONObject json = MTJSONObject.CreateList();
                _pos++;
                SkipWhite();
                if (Peek() == ']')
                {
                    _pos++;
                    return json;
                }
                while (true)
                {
                    json.list.Add(ParseValue());
                    SkipWhite();
                    char c = Peek();
                    _pos++;
                    if (c == ']') return json;
                    if (c != ',') throw Error("',' or ']' expected");
                }
            }

            private string ParseString()
            {
                StringBuilder sb = new StringBuilder();
                _pos++;
                while (true)
                {
                    if (AtEnd) throw Error("unterminated string");
                    char c = _text[_pos++];
                    if (c == '"') return sb.ToString();
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (AtEnd) throw Error("unterminated string");
                    char e = _text[_pos++];
                    switch (e)
                    {
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            if (_pos + 4 > _text.Length) throw Error("bad \\u escape");
                            int code;
                            if (!int.TryParse(_text.Substring(_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            {
                                throw Error("bad \\u escape");
                            }
                            sb.Append((char)code);
                            _pos += 4;
                            break;
                        default: sb.Append(e); break;
                    }
                }
            }

            private object ParseNumber()
            {
                int start = _pos;
                bool whole = true;
                while (_pos < _text.Length)
                {
                    char c = _text[_pos];
                    if (c == '.' || c == 'e' || c == 'E')
                    {
                        whole = false;
                    }
                    else if (!(c == '-' || c == '+' || (c >= '0' && c <= '9')))
                    {
                        break;
                    }
                    _pos++;
                }
                string str = _text.Substring(start, _pos - start);
                if (whole)
                {
                    long l;
                    if (long.TryParse(str, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                    {
                        if (l >= int.MinValue && l <= int.MaxValue) return (int)l;
                        return l;
                    }
                }
                double d;
                if (!double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    throw Error("bad number '" + str + "'");
                }
                return d;
            }

            private void Expect(string word)
            {
                if (string.CompareOrdinal(_text, _pos, word, 0, word.Length) != 0) throw Error(word + " expected");
                _pos += word.Length;
            }

            private char Peek()
            {
                return AtEnd ? '\0' : _text[_pos];
            }

            private FormatException Error(string what)
            {
                return new FormatException("JSON: " + what + " at " + _pos);
            }
        }

        #endregion
    }
}
