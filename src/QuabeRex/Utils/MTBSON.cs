/*
 * Encodes a tree of dictionaries, lists, strings, booleans and numbers into a compact tagged
 * binary form and reads it back in place. The Serializer walks the value recursively and writes
 * tagged values into a data stream. Each distinct string is stored once in a separate text stream,
 * and values refer to it by offset. The output is a Data segment followed by a Text segment, each
 * with a tag byte and a 4-byte little-endian length. The Parser wraps those segments as read-only
 * streams and builds MTBSONObject values from itself and an offset into the data segment; its read
 * helpers all move one shared data position, so call order inside each method matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Easy to write or read BSON class with utf-8 or utf-16.
    /// </summary>
    public static class MTBSON
    {
        #region Enums

        /// <summary>
        /// Tag byte written before every value in the data segment. Types prefixed N hold the
        /// magnitude of a negative number, which the reader negates. Var types hold the number as
        /// little-endian 7-bit groups with a continuation bit, without zigzag.
        /// </summary>
        public enum ValueType
        {
            None = 0,
            Object = 1,
            Array = 2,
            Null = 3,
            True = 4,
            False = 5,
            String = 6,
            /// <summary>
            /// StringPointer is followed by a zigzag varint offset into the text segment. String
            /// keeps the length, encoding flag and bytes inline in the data segment; the serializer
            /// only ever writes StringPointer.
            /// </summary>
            StringPointer = 7,
            Float = 8,
            Double = 9,
            UInt8 = 10,
            NInt8 = 11,
            UInt16 = 12,
            NInt16 = 13,
            UInt32 = 14,
            NInt32 = 15,
            VarUInt32 = 16,
            VarNInt32 = 17,
            UInt64 = 18,
            NInt64 = 19,
            VarUInt64 = 20,
            VarNInt64 = 21,
        }

        /// <summary>
        /// Tag byte of each top-level segment; Parse ignores segments with any other tag.
        /// </summary>
        public enum SegmentType
        {
            None = 0,
            Data = 1,
            Text = 2, // attach string
        }

        #endregion

        #region Public

        /// <summary>
        /// An input without a Data segment yields MTBSONObject.defaultValue rather than an
        /// exception.
        /// </summary>
        public static MTBSONObject Deserialize(string @file)
        {
            return Parser.Parse(@file);
        }

        public static MTBSONObject Deserialize(byte[] buf)
        {
            return Parser.Parse(buf);
        }

        /// <summary>
        /// Returns the whole encoded buffer: the Data segment, then the Text segment.
        /// </summary>
        public static byte[] Serialize(object o)
        {
            return Serializer.Serialize(o);
        }

        /// <summary>
        /// Writes the same layout as Serialize(object) straight to the file, replacing any existing
        /// file.
        /// </summary>
        public static void Serialize(object o, string @file)
        {
            Serializer.Serialize(o, @file);
        }

        #endregion

        #region Private

        /// <summary>
        /// Counts the bytes WriteUtf8 will emit: one below 0x80, two up to 0x7FF, three for any
        /// other char. For example, "aé€" gives 1 + 2 + 3 = 6. WriteString uses the result to
        /// choose an encoding, and CompareString checks it against stored lengths.
        /// </summary>
        private static int Utf8SizeOf(string str)
        {
            int size = 0;
            for (int i = 0; i < str.Length; i++)
            {
                int c = str[i];
                if (c <= 0x7F)
                {
                    size += 1;
                }
                else if (c <= 0x7FF)
                {
                    size += 2;
                }
                else if (c <= 0xFFFF)
                {
                    size += 3;
                }
                else
                {
                    throw new Exception("Char(" + c + ") is not supported.");
                }
            }
            return size;
        }

        /// <summary>
        /// Two bytes per char, so "aé€" also gives 6; each half of a surrogate pair counts on its
        /// own.
        /// </summary>
        private static int Utf16SizeOf(string str)
        {
            int size = 0;
            for (int i = 0; i < str.Length; i++)
            {
                int c = str[i];
                if (c <= 0xFFFF)
                {
                    size += 2;
                }
                else
                {
                    throw new Exception("Char(" + c + ") is not supported.");
                }
            }
            return size;
        }

        #endregion

        #region Parser class

        /// <summary>
        /// Reads values where they lie in the data stream and resolves string pointers against the
        /// text stream. The MTBSONObject values created here all receive this same instance, so its
        /// stream position is state shared between them.
        /// </summary>
        public sealed class Parser
        {
            #region Private

            private MemoryStream _dataBuf;
            private MemoryStream _textBuf;
            /// <summary>
            /// Decoded strings keyed by text offset, or for inline strings by a shifted data
            /// position, so a repeated key is decoded once.
            /// </summary>
            private Dictionary<int, string> _strPool;
            /// <summary>
            /// One builder reused by every string read; ReadUtf8 and ReadUtf16 clear it before
            /// filling.
            /// </summary>
            private StringBuilder _strBuf;
            /// <summary>
            /// Scratch buffer reused by each ReadFloat call.
            /// </summary>
            private byte[] _floatBuf;

            #endregion

            #region Init

            public Parser(MemoryStream dataBuf, MemoryStream textBuf)
            {
                _dataBuf = dataBuf;
                _textBuf = textBuf;
                // The string cache and builder exist only when a Text segment was found.
                if (_textBuf != null)
                {
                    _strPool = new Dictionary<int, string>();
                    _strBuf = new StringBuilder();
                }
                _floatBuf = new byte[4];
            }

            #endregion

            #region Public

            public static MTBSONObject Parse(byte[] buf)
            {
                MemoryStream dataBuf = null;
                MemoryStream textBuf = null;
                if (buf != null)
                {
                    // Each segment is a tag byte, a 4-byte little-endian length, then that many
                    // bytes. With a tag at 0 and length 3, i is 5 after the header, the payload is
                    // 5..7, i += 2 makes 7, and the loop's increment lands on the next tag at 8.
                    for (int i = 0; i < buf.Length; i++)
                    {
                        SegmentType segmentType = (SegmentType)buf[i++];
                        int segmentLen = buf[i++] + (buf[i++] << 8) + (buf[i++] << 16) + (buf[i++] << 24);
                        // A top byte with its high bit set makes the length negative; this also
                        // rejects lengths longer than the bytes left after the header.
                        if (segmentLen < 0 || segmentLen > buf.Length - i)
                        {
                            throw new Exception("Segment length(" + segmentLen + ") is out of range.");
                        }
                        if (segmentType == SegmentType.Data)
                        {
                            // The stream wraps buf without copying and starts at i, so Position 0
                            // is the segment's first byte and text pointers are relative to the
                            // segment. A later segment with the same tag replaces an earlier one.
                            dataBuf = new MemoryStream(buf, i, segmentLen, false, false);
                        }
                        else if (segmentType == SegmentType.Text)
                        {
                            textBuf = new MemoryStream(buf, i, segmentLen, false, false);
                        }
                        i += segmentLen - 1;
                    }
                }
                if (dataBuf != null)
                {
                    // The root value starts at offset 0 of the data segment.
                    return new MTBSONObject(new Parser(dataBuf, textBuf), 0);
                }
                return MTBSONObject.defaultValue;
            }

            public static MTBSONObject Parse(string file)
            {
                return Parse(File.ReadAllBytes(file));
            }

            #endregion

            #region Read

            /// <summary>
            /// Every read starts from this one position and leaves it moved, so each public read
            /// sets its own offset first.
            /// </summary>
            public int Position { get { return (int)_dataBuf.Position; } set { _dataBuf.Position = value; } }

            /// <summary>
            /// A negative offset yields None without touching the stream. Otherwise Position is
            /// left just after the tag byte, where the type-specific reads expect to start. Past
            /// the end ReadByte returns -1, which matches no case in ReadObject and so throws
            /// there.
            /// </summary>
            public ValueType ReadType(int offset)
            {
                if (offset < 0) return ValueType.None;
                Position = offset;
                return (ValueType)_dataBuf.ReadByte();
            }

            /// <summary>
            /// A container is laid out as tag, 4-byte body length, zigzag varint count, then
            /// entries; the first five bytes are skipped to reach the count. A count of 3 is stored
            /// as 0x06. Any other type returns -1.
            /// </summary>
            public int ReadCount(int offset)
            {
                ValueType type = ReadType(offset);
                if (type == ValueType.Object || type == ValueType.Array)
                {
                    Position = offset + 1 + 4;
                    return ReadVarInt32(_dataBuf);
                }
                return -1;
            }

            /// <summary>
            /// Reads one key/value pair starting at offset and returns the offset just past it, so
            /// pairs can be visited by chaining calls from the position after the count.
            /// </summary>
            public int ReadDictEntry(int offset, out string key, out MTBSONObject value)
            {
                Position = offset;
                if (ReadType(Position) == ValueType.String)
                {
                    key = ReadString(-1);
                }
                else
                {
                    // ReadType already consumed the tag, so the stream is at the zigzag pointer;
                    // any key tag other than String is read this way.
                    int keyPointer = ReadVarInt32(_dataBuf);
                    key = ReadString(keyPointer);
                }
                // The value starts right after the key. SkipObject then moves past the value,
                // which yields the next entry's offset.
                value = new MTBSONObject(this, Position);
                return SkipObject();
            }

            /// <summary>
            /// Array counterpart of ReadDictEntry: entries have no key, so the value starts at
            /// offset.
            /// </summary>
            public int ReadArrayEntry(int offset, out MTBSONObject value)
            {
                Position = offset;
                value = new MTBSONObject(this, Position);
                return SkipObject();
            }

            /// <summary>
            /// Linear search over an object's keys; a non-object or an absent key gives
            /// defaultValue.
            /// </summary>
            public MTBSONObject FindValue(int offset, string key)
            {
                ValueType type = ReadType(offset);
                if (type == ValueType.Object)
                {
                    Position = offset + 1 + 4;
                    int count = ReadVarInt32(_dataBuf);
                    for (int i = 0; i < count; i++)
                    {
                        // After a mismatch CompareString may have stopped inside an inline key, so
                        // the start is saved and restored before the key and its value are skipped
                        // whole. After a match, the position sits just after the key, which is
                        // where the value begins.
                        int tempPos = Position;
                        if (CompareString(key)) //1
                        {
                            return new MTBSONObject(this, Position);
                        }
                        else
                        {
                            Position = tempPos;
                            SkipObject(); //1
                            SkipObject(); //2
                        }
                    }
                }
                return MTBSONObject.defaultValue;
            }

            /// <summary>
            /// Walks the elements in order, skipping each one until index is reached; a negative or
            /// too-large index gives defaultValue.
            /// </summary>
            public MTBSONObject FindValue(int offset, int index)
            {
                ValueType type = ReadType(offset);
                if (type == ValueType.Array)
                {
                    Position = offset + 1 + 4;
                    int count = ReadVarInt32(_dataBuf);
                    for (int i = 0; i < count; i++)
                    {
                        if (i == index)
                        {
                            return new MTBSONObject(this, Position);
                        }
                        else
                        {
                            SkipObject(); //1
                        }
                    }
                }
                return MTBSONObject.defaultValue;
            }

            /// <summary>
            /// Decodes the value at offset into a boxed value. Containers are not decoded; they
            /// come back as a new MTBSONObject at the same offset, so nested data is read only when
            /// asked for. The numeric type depends on the encoding the writer chose: 5 comes back
            /// as byte, 300 as ushort and -300 as int.
            /// </summary>
            public object ReadObject(int offset)
            {
                ValueType type = ReadType(offset);
                switch (type)
                {
                    // None also covers a negative offset.
                    case ValueType.None:
                    case ValueType.Null:
                        {
                            return null;
                        }
                    case ValueType.String:
                        {
                            return ReadString(-1);
                        }
                    case ValueType.StringPointer:
                        {
                            int pointer = ReadVarInt32(_dataBuf);
                            return ReadString(pointer);
                        }
                    case ValueType.True:
                        {
                            return true;
                        }
                    case ValueType.False:
                        {
                            return false;
                        }
                    case ValueType.Object:
                    case ValueType.Array:
                        {
                            return new MTBSONObject(this, offset);
                        }
                    case ValueType.Float:
                        {
                            return ReadFloat();
                        }
                    case ValueType.Double:
                        {
                            return ReadDouble();
                        }
                    case ValueType.UInt8:
                        {
                            return ReadUInt8();
                        }
                    case ValueType.NInt8:
                        {
                            return ReadNInt8();
                        }
                    case ValueType.UInt16:
                        {
                            return ReadUInt16();
                        }
                    case ValueType.NInt16:
                        {
                            return ReadNInt16();
                        }
                    case ValueType.VarUInt32:
                        {
                            return ReadVarUInt32();
                        }
                    case ValueType.VarNInt32:
                        {
                            return ReadVarNInt32();
                        }
                    case ValueType.UInt32:
                        {
                            return ReadUInt32();
                        }
                    case ValueType.NInt32:
                        {
                            return ReadNInt32();
                        }
                    case ValueType.VarUInt64:
                        {
                            return ReadVarUInt64();
                        }
                    case ValueType.VarNInt64:
                        {
                            return ReadVarNInt64();
                        }
                    case ValueType.UInt64:
                        {
                            return ReadUInt64();
                        }
                    case ValueType.NInt64:
                        {
                            return ReadNInt64();
                        }
                    default:
                        {
                            throw new Exception("Type(" + type + ") is not supported.");
                        }
                }
            }

            /// <summary>
            /// Moves Position from the tag at the current position past the whole value and returns
            /// the new position. A container is passed over in one jump, using its stored body
            /// length instead of walking its entries.
            /// </summary>
            private int SkipObject()
            {
                int bufLen = 0;
                ValueType type = ReadType(Position);
                switch (type)
                {
                    case ValueType.None:
                    case ValueType.Null:
                        {
                            break;
                        }
                    case ValueType.String:
                        {
                            bufLen = ReadVarInt32(_dataBuf);
                            // Inline layout: varint length, one encoding flag byte, then bufLen
                            // bytes.
                            Position += 1 + bufLen;
                            break;
                        }
                    case ValueType.StringPointer:
                        {
                            SkipVarInt();
                            break;
                        }
                    case ValueType.True:
                    case ValueType.False:
                        {
                            break;
                        }
                    case ValueType.Object:
                    case ValueType.Array:
                        {
                            // The stored length covers the count and entries but not the tag or
                            // the length itself, matching what WriteDict and WriteArray patch in.
                            bufLen = (int)ReadUInt32();
                            Position += bufLen;
                            break;
                        }
                    case ValueType.Float:
                        {
                            Position += 4;
                            break;
                        }
                    case ValueType.Double:
                        {
                            Position += 8;
                            break;
                        }
                    case ValueType.UInt8:
                    case ValueType.NInt8:
                        {
                            Position += 1;
                            break;
                        }
                    case ValueType.UInt16:
                    case ValueType.NInt16:
                        {
                            Position += 2;
                            break;
                        }
                    case ValueType.VarUInt32:
                    case ValueType.VarNInt32:
                        {
                            SkipVarInt();
                            break;
                        }
                    case ValueType.UInt32:
                    case ValueType.NInt32:
                        {
                            Position += 4;
                            break;
                        }
                    case ValueType.VarUInt64:
                    case ValueType.VarNInt64:
                        {
                            SkipVarInt();
                            break;
                        }
                    case ValueType.UInt64:
                    case ValueType.NInt64:
                        {
                            Position += 8;
                            break;
                        }
                    default:
                        {
                            throw new Exception("Type(" + type + ") is not supported.");
                        }
                }
                return Position;
            }

            /// <summary>
            /// Compares the key at the current position with str without building a string. For a
            /// pointer key, the data position ends after the pointer and the comparison reads the
            /// text stream.
            /// </summary>
            private bool CompareString(string str)
            {
                ValueType type = ReadType(Position);
                if (type != ValueType.String && type != ValueType.StringPointer)
                {
                    throw new Exception("The current object with type(" + type + ") is not a string.");
                }

                if (str != null)
                {
                    MemoryStream targetBuf = _dataBuf;
                    if (type == ValueType.StringPointer)
                    {
                        targetBuf = _textBuf;
                        targetBuf.Position = ReadVarInt32(_dataBuf);
                    }

                    int bufLen = ReadVarInt32(targetBuf);
                    // Flag 0 means UTF-8 bytes follow, anything else UTF-16. The size of str under
                    // that encoding must equal the stored byte count before any bytes are
                    // compared. For example, "é" stored as UTF-16 has length 2, Utf16SizeOf("é")
                    // is 2, so the bytes are compared.
                    if (targetBuf.ReadByte() == 0)
                    {
                        int charLen = Utf8SizeOf(str);
                        if (bufLen == charLen)
                        {
                            return Utf8Compare(str, targetBuf);
                        }
                    }
                    else
                    {
                        int charLen = Utf16SizeOf(str);
                        if (bufLen == charLen)
                        {
                            return Utf16Compare(str, targetBuf);
                        }
                    }
                }
                return false;
            }

            private string ReadString(int pointer)
            {
                // Pointer -1 means an inline string at the current data position. Its key is
                // shifted by the text length so it cannot equal a text offset: with 40 text bytes,
                // an inline string at data position 10 gets key 50, while text pointers run 0..39.
                int strKey = (pointer >= 0 ? pointer : ((int)_textBuf.Length + Position));
                string value = null;
                if (_strPool.TryGetValue(strKey, out value))
                {
                    return value;
                }

                MemoryStream targetBuf = _dataBuf;
                if (pointer >= 0)
                {
                    targetBuf = _textBuf;
                    _textBuf.Position = pointer;
                }

                int bufLen = ReadVarInt32(targetBuf);
                // A zero length has no flag byte after it. This is how the single zero byte at
                // text offset 0 reads back as the empty string.
                if (bufLen > 0)
                {
                    if (targetBuf.ReadByte() == 0)
                    {
                        value = ReadUtf8(targetBuf, bufLen, _strBuf);
                    }
                    else
                    {
                        value = ReadUtf16(targetBuf, bufLen, _strBuf);
                    }
                }
                else
                {
                    value = string.Empty;
                }

                _strPool.Add(strKey, value);
                return value;
            }

            #endregion

            #region Value Type Read

            /// <summary>
            /// Stored low byte first; on big-endian hosts the bytes are reversed into host order
            /// before conversion.
            /// </summary>
            private float ReadFloat()
            {
                _dataBuf.Read(_floatBuf, 0, _floatBuf.Length);
                if (!BitConverter.IsLittleEndian)
                {
                    Array.Reverse(_floatBuf);
                }
                return BitConverter.ToSingle(_floatBuf, 0);
            }

            /// <summary>
            /// Eight bytes, low byte first, assembled into the bit pattern of the double.
            /// </summary>
            private double ReadDouble()
            {
                long value = 0;
                for (int i = 0; i <= 56; i += 8)
                {
                    value |= (long)_dataBuf.ReadByte() << i;
                }
                return BitConverter.Int64BitsToDouble(value);
            }

            private byte ReadUInt8()
            {
                return (byte)_dataBuf.ReadByte();
            }

            /// <summary>
            /// The stored magnitude can be up to 255, so the negated value needs a short: byte 0x2C
            /// gives -44.
            /// </summary>
            private short ReadNInt8()
            {
                return (short)-ReadUInt8();
            }

            private ushort ReadUInt16()
            {
                return (ushort)(_dataBuf.ReadByte() | (_dataBuf.ReadByte() << 8));
            }

            /// <summary>
            /// An int is needed because -65535 does not fit in a short.
            /// </summary>
            private int ReadNInt16()
            {
                return -ReadUInt16();
            }

            private uint ReadUInt32()
            {
                uint value = 0;
                for (int i = 0; i <= 24; i += 8)
                {
                    value |= (uint)(_dataBuf.ReadByte() << i);
                }
                return value;
            }

            /// <summary>
            /// In C#, negating a uint yields a long, so magnitudes up to uint.MaxValue fit.
            /// </summary>
            private long ReadNInt32()
            {
                return -ReadUInt32();
            }

            private ulong ReadUInt64()
            {
                ulong value = 0;
                for (int i = 0; i <= 56; i += 8)
                {
                    value |= (ulong)_dataBuf.ReadByte() << i;
                }
                return value;
            }

            /// <summary>
            /// A magnitude above long.MaxValue cannot be negated within a long, so it becomes
            /// long.MinValue. That is exact for 2^63, the magnitude the writer produces for
            /// long.MinValue.
            /// </summary>
            private long ReadNInt64()
            {
                ulong value = ReadUInt64();
                if (value > long.MaxValue)
                {
                    return long.MinValue;
                }
                return -(long)value;
            }

            /// <summary>
            /// Plain 7-bit groups, low group first, ending at a byte with its top bit clear; no
            /// zigzag here, unlike ReadVarInt32. Bytes A0 8D 06 give 32 + 13·128 + 6·16384 =
            /// 100000.
            /// </summary>
            private uint ReadVarUInt32()
            {
                uint value = 0;
                for (int i = 0; i < 32; i += 7)
                {
                    int b = _dataBuf.ReadByte();
                    value |= (uint)((b & 0x7F) << i);
                    if ((b & 0x80) == 0)
                    {
                        break;
                    }
                }
                return value;
            }

            private long ReadVarNInt32()
            {
                return -ReadVarUInt32();
            }

            /// <summary>
            /// Same scheme as ReadVarUInt32, with up to ten groups into 64 bits.
            /// </summary>
            private ulong ReadVarUInt64()
            {
                ulong value = 0;
                for (int i = 0; i < 64; i += 7)
                {
                    int b = _dataBuf.ReadByte();
                    value |= (ulong)(b & 0x7F) << i;
                    if ((b & 0x80) == 0)
                    {
                        break;
                    }
                }
                return value;
            }

            private long ReadVarNInt64()
            {
                ulong value = ReadVarUInt64();
                if (value > long.MaxValue)
                {
                    return long.MinValue;
                }
                return -(long)value;
            }

            /// <summary>
            /// Used where only the varint's extent matters. Unlike the other varint reads, it
            /// throws at the end of data instead of treating -1 as a byte.
            /// </summary>
            private void SkipVarInt()
            {
                int b;
                do
                {
                    b = _dataBuf.ReadByte();
                    if (b < 0)
                    {
                        throw new EndOfStreamException();
                    }
                } while ((b & 0x80) != 0);
            }

            /// <summary>
            /// Throws when byteLen is negative or runs past the remaining bytes.
            /// </summary>
            private static void CheckLength(MemoryStream buf, int byteLen)
            {
                if (byteLen < 0 || byteLen > buf.Length - buf.Position)
                {
                    throw new EndOfStreamException();
                }
            }

            /// <summary>
            /// Reads a zigzag varint in which bit 0 carries the sign: raw 1 gives -1, 2 gives 1 and
            /// 6 gives 3. Used for counts, string lengths and pointers, from either stream.
            /// </summary>
            private int ReadVarInt32(MemoryStream buf)
            {
                uint value = 0;
                for (int i = 0; i < 32; i += 7)
                {
                    int b = buf.ReadByte();
                    value |= (uint)((b & 0x7F) << i);
                    if ((b & 0x80) == 0)
                    {
                        break;
                    }
                }
                return (int)((value >> 1) ^ -((int)value & 1));
            }

            /// <summary>
            /// Each stored character has its bytes in reverse of standard UTF-8: continuation bytes
            /// first, and the lead byte (top bits 11) last. The decoder gathers 6 bits from each
            /// byte until it reaches a lead byte. For example, "é" is A9 C3: c starts at 0x29, and
            /// then 0xC3 &amp; 0x1F shifted by 6 adds 192, giving 233.
            /// </summary>
            private string ReadUtf8(MemoryStream buf, int byteLen, StringBuilder strBuf = null)
            {
                CheckLength(buf, byteLen);
                int end = (int)buf.Position + byteLen;
                if (strBuf == null)
                {
                    // Without a supplied builder, the characters are counted first (ASCII bytes
                    // plus lead bytes) to size it, then the stream is rewound.
                    int charLen = 0;
                    while (buf.Position < end)
                    {
                        int b = buf.ReadByte();
                        if ((b & 0x80) == 0 || (b & 0xC0) == 0xC0)
                        {
                            charLen++;
                        }
                    }
                    buf.Position -= byteLen;
                    strBuf = new StringBuilder(charLen);
                }
                else
                {
                    strBuf.Length = 0;
                }
                while (buf.Position < end)
                {
                    int head = buf.ReadByte();
                    int c = head;
                    if ((head & 0x80) != 0)
                    {
                        c = 0;
                        int order = 0;
                        do
                        {
                            c += (head & 0x3F) << order;
                            order += 6;
                            head = buf.ReadByte();
                        } while ((head & 0xC0) != 0xC0);
                        // order/6 + 2 is 3 after one continuation byte and 4 after two, giving
                        // masks of 0x1F and 0x0F for the lead byte's payload.
                        c += (head & (0xFF >> (order / 6 + 2))) << order;
                    }
                    strBuf.Append((char)c);
                }
                return strBuf.ToString();
            }

            /// <summary>
            /// Each code unit is two bytes, low byte first; surrogate pairs pass through as two
            /// separate units.
            /// </summary>
            private static string ReadUtf16(MemoryStream buf, int byteLen, StringBuilder strBuf = null)
            {
                CheckLength(buf, byteLen);
                if (strBuf == null)
                {
                    int charLen = byteLen / 2;
                    strBuf = new StringBuilder(charLen);
                }
                else
                {
                    strBuf.Length = 0;
                }
                int end = (int)buf.Position + byteLen;
                while (buf.Position < end)
                {
                    int c = buf.ReadByte() + (buf.ReadByte() << 8);
                    strBuf.Append((char)c);
                }
                return strBuf.ToString();
            }

            /// <summary>
            /// Mirrors WriteUtf8 byte for byte, including the reversed order, and stops at the
            /// first differing byte. It leaves the stream wherever that byte was read.
            /// </summary>
            private bool Utf8Compare(string str, MemoryStream buf)
            {
                for (int i = 0; i < str.Length; i++)
                {
                    int c = str[i];
                    if (c <= 0x7F)
                    {
                        if (c != buf.ReadByte())
                        {
                            return false;
                        }
                    }
                    else if (c <= 0x7FF)
                    {
                        if (((c & 0x3F) | 0x80) != buf.ReadByte())
                        {
                            return false;
                        }
                        else if ((((c >> 6) & 0x1F) | 0xC0) != buf.ReadByte())
                        {
                            return false;
                        }
                    }
                    else if (c <= 0xFFFF)
                    {
                        if (((c & 0x3F) | 0x80) != buf.ReadByte())
                        {
                            return false;
                        }
                        else if ((((c >> 6) & 0x3F) | 0x80) != buf.ReadByte())
                        {
                            return false;
                        }
                        else if ((((c >> 12) & 0x0F) | 0xE0) != buf.ReadByte())
                        {
                            return false;
                        }
                    }
                    else
                    {
                        throw new Exception("Char(" + c + ") is not supported.");
                    }
                }
                return true;
            }

            /// <summary>
            /// Low byte then high byte per char, the order written by WriteUtf16.
            /// </summary>
            private bool Utf16Compare(string str, MemoryStream buf)
            {
                for (int i = 0; i < str.Length; i++)
                {
                    int c = str[i];
                    if (c <= 0xFFFF)
                    {
                        if ((c & 0xFF) != buf.ReadByte())
                        {
                            return false;
                        }
                        else if ((c >> 8) != buf.ReadByte())
                        {
                            return false;
                        }
                    }
                    else
                    {
                        throw new Exception("Char(" + c + ") is not supported.");
                    }
                }
                return true;
            }

            #endregion
        }

        #endregion

        #region Serializer class

        /// <summary>
        /// Writer used for a single call: a fresh instance builds the data and text streams, and
        /// Dispose releases them afterwards.
        /// </summary>
        private sealed class Serializer : IDisposable
        {
            #region Private

            private MemoryStream _dataBuf;
            private MemoryStream _textBuf;
            /// <summary>
            /// Maps each string already written to its offset in the text stream, so repeated
            /// values and keys share one copy.
            /// </summary>
            private Dictionary<string, int> _strPosDict;

            #endregion

            #region Init

            private Serializer()
            {
                _dataBuf = new MemoryStream();
                _textBuf = new MemoryStream();
                // This zero byte reads back as a zero length, so offset 0 holds the empty string,
                // registered below. It also keeps the text stream from ever being empty.
                _textBuf.WriteByte(0);
                _strPosDict = new Dictionary<string, int>();
                _strPosDict.Add(string.Empty, 0);
            }

            #endregion

            #region Public

            public static byte[] Serialize(object o)
            {
                using (Serializer serializer = new Serializer())
                {
                    serializer.WriteObject(o);
                    // textLen is at least 1 because of the constructor's zero byte, so allocLen
                    // always includes the text header and the textLen > 0 branch always runs.
                    int dataLen = (int)serializer._dataBuf.Length;
                    int textLen = (int)serializer._textBuf.Length;
                    int allocLen = 1 + 4 + dataLen + 1 + 4 + textLen;
                    byte[] buf = new byte[allocLen];
                    int offset = 0;
                    buf[offset] = (byte)SegmentType.Data;
                    offset += 1;
                    // Lengths are written as four bytes, low byte first, matching the
                    // shift-and-add in Parser.Parse.
                    for (int i = 0; i <= 24; i += 8)
                    {
                        buf[offset + i / 8] = (byte)(dataLen >> i);
                    }
                    offset += 4;
                    // Writing left the position at the end, so it is rewound before copying out.
                    serializer._dataBuf.Position = 0;
                    serializer._dataBuf.Read(buf, offset, dataLen);
                    offset += dataLen;
                    if (textLen > 0)
                    {
                        buf[offset] = (byte)SegmentType.Text;
                        offset += 1;
                        for (int i = 0; i <= 24; i += 8)
                        {
                            buf[offset + i / 8] = (byte)(textLen >> i);
                        }
                        offset += 4;
                        serializer._textBuf.Position = 0;
                        serializer._textBuf.Read(buf, offset, textLen);
                        offset += textLen;
                    }
                    return buf;
                }
            }

            public static void Serialize(object o, string file)
            {
                using (Serializer serializer = new Serializer())
                {
                    serializer.WriteObject(o);
                    int dataLen = (int)serializer._dataBuf.Length;
                    int textLen = (int)serializer._textBuf.Length;
                    using (FileStream fileStream = new FileStream(file, FileMode.Create))
                    {
                        fileStream.WriteByte((byte)SegmentType.Data);
                        for (int i = 0; i <= 24; i += 8)
                        {
                            fileStream.WriteByte((byte)(dataLen >> i));
                        }
                        // WriteTo copies the whole buffer regardless of Position, so no rewind is
                        // needed here.
                        serializer._dataBuf.WriteTo(fileStream);
                        if (textLen > 0)
                        {
                            fileStream.WriteByte((byte)SegmentType.Text);
                            for (int i = 0; i <= 24; i += 8)
                            {
                                fileStream.WriteByte((byte)(textLen >> i));
                            }
                            serializer._textBuf.WriteTo(fileStream);
                        }
                    }
                }
            }

            /// <summary>
            /// Releases both streams; the instance cannot be used afterwards.
            /// </summary>
            public void Dispose()
            {
                _dataBuf.Dispose();
                _dataBuf = null;
                _textBuf.Dispose();
                _textBuf = null;
                _strPosDict = null;
            }

            #endregion

            #region Write

            /// <summary>
            /// Dispatches on the runtime type and returns only the number of bytes written to the
            /// data stream. Containers add these up to patch their length, so bytes written to the
            /// text stream must not be counted. A type with no branch here, such as decimal,
            /// throws.
            /// </summary>
            private int WriteObject(object value)
            {
                if (value is MTJSONObject) // inner
                {
                    value = (value as MTJSONObject).o;
                }

                if (value == null)
                {
                    return WriteNull();
                }
                else if (value is string)
                {
                    return WriteString(value as string);
                }
                else if (value is bool)
                {
                    return WriteBool((bool)value);
                }
                else if (value is IList)
                {
                    return WriteArray(value as IList);
                }
                else if (value is IDictionary)
                {
                    return WriteDict(value as IDictionary);
                }
                else if (value is int || value is uint || value is short || value is ushort || value is sbyte || value is byte || value is long)
                {
                    // Every signed type, and every unsigned type up to uint, is widened to long
                    // and written as a magnitude with a sign flag. ulong is handled separately
                    // because it can exceed long.MaxValue.
                    long v = Convert.ToInt64(value);
                    if (v >= 0)
                    {
                        return WriteInt((ulong)v, false);
                    }
                    else if (v == long.MinValue)
                    {
                        // long.MinValue has no positive long counterpart; this branch yields
                        // magnitude 2^63 as a ulong, which ReadNInt64 maps back to long.MinValue.
                        return WriteInt((ulong)(-(v + 1) + 1), true);
                    }
                    return WriteInt((ulong)-v, true);
                }
                else if (value is ulong)
                {
                    return WriteInt((ulong)value, false);
                }
                else if (value is float || value is double)
                {
                    // Both float and double go through WriteFloat, which picks the encoding by
                    // magnitude.
                    return WriteFloat(Convert.ToDouble(value));
                }
                else if (value is char)
                {
                    return WriteString(value.ToString());
                }
                throw new Exception("Type(" + value.GetType() + ") is not supported.");
            }

            /// <summary>
            /// Writes the tag, four zero placeholder bytes, the count, and then each key (via
            /// ToString, as a string pointer) followed by its value. objLen counts every byte from
            /// the tag onward. {"a":1} in a fresh serializer takes 1 + 4 + 1 count + 2 key + 2
            /// value = 10 bytes, and its body length is 5.
            /// </summary>
            private int WriteDict(IDictionary value)
            {
                _dataBuf.WriteByte((byte)ValueType.Object);
                for (int i = 0; i < 4; i++)
                {
                    _dataBuf.WriteByte(0);
                }

                int objLen = 1 + 4 + WriteVarInt32(value.Count, _dataBuf);
                IDictionaryEnumerator enumerator = value.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    objLen += WriteString(enumerator.Key.ToString());
                    objLen += WriteObject(enumerator.Value);
                }
                // The end minus (objLen - 1) is the byte right after the tag. This relies on each
                // nested write having left Position at the end. After the four length bytes, a
                // forward move of objLen - 5 returns to the end.
                _dataBuf.Position -= objLen - 1;
                for (int i = 0; i <= 24; i += 8)
                {
                    _dataBuf.WriteByte((byte)((objLen - 1 - 4) >> i));
                }
                _dataBuf.Position += objLen - 1 - 4;
                return objLen;
            }

            /// <summary>
            /// Same layout and length patching as WriteDict, with values only.
            /// </summary>
            private int WriteArray(IList value)
            {
                _dataBuf.WriteByte((byte)ValueType.Array);
                for (int i = 0; i < 4; i++)
                {
                    _dataBuf.WriteByte(0);
                }

                int objLen = 1 + 4 + WriteVarInt32(value.Count, _dataBuf);
                IEnumerator enumerator = value.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    objLen += WriteObject(enumerator.Current);
                }
                _dataBuf.Position -= objLen - 1;
                for (int i = 0; i <= 24; i += 8)
                {
                    _dataBuf.WriteByte((byte)((objLen - 1 - 4) >> i));
                }
                _dataBuf.Position += objLen - 1 - 4;
                return objLen;
            }

            private int WriteNull()
            {
                _dataBuf.WriteByte((byte)ValueType.Null);
                return 1;
            }

            /// <summary>
            /// Always writes a StringPointer tag. A new string is appended to the text stream as a
            /// zigzag length, a flag byte (0 for UTF-8, 1 for UTF-16) and its bytes. UTF-8 is
            /// chosen only when strictly shorter: "abc" (3 vs 6) is UTF-8, "日本" (6 vs 4) is UTF-16,
            /// and the tie "aé€" (6 vs 6) is UTF-16.
            /// </summary>
            private int WriteString(string value)
            {
                _dataBuf.WriteByte((byte)ValueType.StringPointer);
                int pointer = -1;
                if (!_strPosDict.TryGetValue(value, out pointer))
                {
                    pointer = (int)_textBuf.Position;
                    _strPosDict.Add(value, pointer);

                    int utf8Len = Utf8SizeOf(value);
                    int utf16Len = Utf16SizeOf(value);
                    if (utf8Len < utf16Len)
                    {
                        WriteVarInt32(utf8Len, _textBuf);
                        _textBuf.WriteByte(0);
                        WriteUtf8(value, _textBuf);
                    }
                    else
                    {
                        WriteVarInt32(utf16Len, _textBuf);
                        _textBuf.WriteByte(1);
                        WriteUtf16(value, _textBuf);
                    }
                }
                // The return is the tag plus the pointer varint; the text bytes are deliberately
                // not counted.
                return 1 + WriteVarInt32(pointer, _dataBuf);
            }

            private int WriteBool(bool value)
            {
                _dataBuf.WriteByte((byte)(value ? ValueType.True : ValueType.False));
                return 1;
            }

            /// <summary>
            /// Picks the smallest encoding for the magnitude and records the sign in the tag. Up to
            /// 255 is one byte; up to 65535 is two; below 2^21 is a varint of at most three bytes;
            /// up to uint.MaxValue is four fixed bytes; below 2^49 is a varint of at most seven
            /// bytes; anything else is eight fixed bytes. The return includes the tag byte.
            /// </summary>
            private int WriteInt(ulong value, bool negative)
            {
                if (value <= byte.MaxValue)
                {
                    _dataBuf.WriteByte(negative ? (byte)ValueType.NInt8 : (byte)ValueType.UInt8);
                    _dataBuf.WriteByte((byte)value);
                    return 2;
                }
                else if (value <= ushort.MaxValue)
                {
                    _dataBuf.WriteByte(negative ? (byte)ValueType.NInt16 : (byte)ValueType.UInt16);
                    _dataBuf.WriteByte((byte)value);
                    _dataBuf.WriteByte((byte)(value >> 8));
                    return 3;
                }
                else if (value <= (1 << 21) - 1)
                {
                    // For example, 100000 is written as the tag plus A0 8D 06, returning 4.
                    int len = 2;
                    _dataBuf.WriteByte(negative ? (byte)ValueType.VarNInt32 : (byte)ValueType.VarUInt32);
                    while (value > 0x7F)
                    {
                        _dataBuf.WriteByte((byte)((value & 0x7F) | 0x80));
                        value >>= 7;
                        len++;
                    }
                    _dataBuf.WriteByte((byte)value);
                    return len;
                }
                else if (value <= uint.MaxValue)
                {
                    _dataBuf.WriteByte(negative ? (byte)ValueType.NInt32 : (byte)ValueType.UInt32);
                    for (int i = 0; i <= 24; i += 8)
                    {
                        _dataBuf.WriteByte((byte)(value >> i));
                    }
                    return 5;
                }
                else if (value <= (1L << 49) - 1)
                {
                    int len = 2;
                    _dataBuf.WriteByte(negative ? (byte)ValueType.VarNInt64 : (byte)ValueType.VarUInt64);
                    while (value > 0x7F)
                    {
                        _dataBuf.WriteByte((byte)((value & 0x7F) | 0x80));
                        value >>= 7;
                        len++;
                    }
                    _dataBuf.WriteByte((byte)value);
                    return len;
                }
                else
                {
                    _dataBuf.WriteByte(negative ? (byte)ValueType.NInt64 : (byte)ValueType.UInt64);
                    for (int i = 0; i <= 56; i += 8)
                    {
                        _dataBuf.WriteByte((byte)(value >> i));
                    }
                    return 9;
                }
            }

            private int WriteFloat(double value)
            {
                // Values below this magnitude are written as 4-byte single precision, so they read
                // back as float with float precision. Larger values, infinities and NaN fail the
                // comparison and go out as an 8-byte double.
                if (System.Math.Abs(value) < 3.4028235677973366e+38)
                {
                    _dataBuf.WriteByte((byte)ValueType.Float);
                    byte[] numBuf = BitConverter.GetBytes((float)value);
                    if (!BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(numBuf);
                    }
                    _dataBuf.Write(numBuf, 0, numBuf.Length);
                    return 5;
                }
                else
                {
                    _dataBuf.WriteByte((byte)ValueType.Double);
                    // On little-endian hosts the bit pattern goes out low byte first, as
                    // ReadDouble reads it.
                    long numBuf = BitConverter.DoubleToInt64Bits(value);
                    if (BitConverter.IsLittleEndian)
                    {
                        for (int i = 0; i <= 56; i += 8)
                        {
                            _dataBuf.WriteByte((byte)(numBuf >> i));
                        }
                    }
                    else
                    {
                        for (int i = 56; i >= 0; i -= 8)
                        {
                            _dataBuf.WriteByte((byte)(numBuf >> i));
                        }
                    }
                    return 9;
                }
            }

            /// <summary>
            /// Zigzag moves the sign into bit 0 (0→0, -1→1, 1→2, 70→140). The result is then
            /// written as 7-bit groups, low group first, and the return is the number of bytes
            /// written. For example, 70 becomes 8C 01.
            /// </summary>
            private int WriteVarInt32(int value, MemoryStream buf)
            {
                uint zigzag = (uint)((value << 1) ^ (value >> 31));
                int len = 1;
                while (zigzag > 0x7F)
                {
                    buf.WriteByte((byte)((zigzag & 0x7F) | 0x80));
                    zigzag >>= 7;
                    len++;
                }
                buf.WriteByte((byte)zigzag);
                return len;
            }

            /// <summary>
            /// Writes each char low byte then high byte, the layout ReadUtf16 and Utf16Compare
            /// read.
            /// </summary>
            private int WriteUtf16(string str, MemoryStream buf)
            {
                int byteLen = 0;
                for (int i = 0; i < str.Length; i++)
                {
                    int c = str[i];
                    if (c <= 0xFFFF)
                    {
                        buf.WriteByte((byte)c);
                        buf.WriteByte((byte)(c >> 8));
                        byteLen += 2;
                    }
                    else
                    {
                        throw new Exception("Char(" + c + ") is not supported.");
                    }
                }
                return byteLen;
            }

            /// <summary>
            /// Writes each char with its lead byte last, the reverse of standard UTF-8, which is
            /// the order ReadUtf8 and Utf8Compare expect; "é" (233) becomes A9 C3. Each surrogate
            /// half is encoded on its own as three bytes.
            /// </summary>
            private int WriteUtf8(string str, MemoryStream buf)
            {
                int byteLen = 0;
                for (int i = 0; i < str.Length; i++)
                {
                    int c = str[i];
                    if (c <= 0x7F)
                    {
                        buf.WriteByte((byte)c);
                        byteLen += 1;
                    }
                    else if (c <= 0x7FF)
                    {
                        buf.WriteByte((byte)((c & 0x3F) | 0x80));
                        buf.WriteByte((byte)(((c >> 6) & 0x1F) | 0xC0));
                        byteLen += 2;
                    }
                    else if (c <= 0xFFFF)
                    {
                        buf.WriteByte((byte)((c & 0x3F) | 0x80));
                        buf.WriteByte((byte)(((c >> 6) & 0x3F) | 0x80));
                        buf.WriteByte((byte)(((c >> 12) & 0x0F) | 0xE0));
                        byteLen += 3;
                    }
                    else
                    {
                        throw new Exception("Char(" + c + ") is not supported.");
                    }
                }
                return byteLen;
            }

            #endregion
        }

        #endregion
    }
}
