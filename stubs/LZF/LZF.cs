// Stands in for the LZF class (the LZF compression format of liblzf): CompressBytes and
// DecompressBytes on whole buffers. GameConfig reads its packed config files with DecompressBytes.
using System;
using System.IO;

public class LZF
{
    const int HashLog = 14;
    const int MaxLiteral = 1 << 5;
    const int MaxOffset = 1 << 13;
    const int MaxRef = (1 << 8) + (1 << 3);

    public byte[] CompressBytes(byte[] input, int len)
    {
        var output = new MemoryStream();
        var table = new int[1 << HashLog];
        for (int t = 0; t < table.Length; t++)
        {
            table[t] = -1;
        }
        int ip = 0;
        int litStart = 0;
        while (ip + 2 < len)
        {
            int hash = Hash(input, ip);
            int reference = table[hash];
            table[hash] = ip;
            int off = ip - reference - 1;
            if (reference >= 0 && off < MaxOffset
                && input[reference] == input[ip] && input[reference + 1] == input[ip + 1] && input[reference + 2] == input[ip + 2])
            {
                int maxLen = Math.Min(len - ip, MaxRef);
                int matchLen = 3;
                while (matchLen < maxLen && input[reference + matchLen] == input[ip + matchLen])
                {
                    matchLen++;
                }
                WriteLiterals(output, input, litStart, ip);
                int l = matchLen - 2;
                if (l < 7)
                {
                    output.WriteByte((byte)((l << 5) + (off >> 8)));
                }
                else
                {
                    output.WriteByte((byte)((7 << 5) + (off >> 8)));
                    output.WriteByte((byte)(l - 7));
                }
                output.WriteByte((byte)off);
                ip += matchLen;
                litStart = ip;
            }
            else
            {
                ip++;
            }
        }
        WriteLiterals(output, input, litStart, len);
        return output.ToArray();
    }

    public byte[] DecompressBytes(byte[] input, int len)
    {
        var output = new byte[Math.Max(16, len * 2)];
        int op = 0;
        int ip = 0;
        while (ip < len)
        {
            int ctrl = input[ip++];
            if (ctrl < 32)
            {
                int count = ctrl + 1;
                if (ip + count > len)
                {
                    throw new InvalidDataException("LZF: literal run past the end of the input");
                }
                Ensure(ref output, op + count);
                Buffer.BlockCopy(input, ip, output, op, count);
                op += count;
                ip += count;
            }
            else
            {
                int count = ctrl >> 5;
                int reference = op - ((ctrl & 0x1f) << 8) - 1;
                if (count == 7)
                {
                    count += input[ip++];
                }
                reference -= input[ip++];
                count += 2;
                if (reference < 0)
                {
                    throw new InvalidDataException("LZF: back reference before the start of the output");
                }
                Ensure(ref output, op + count);
                for (int k = 0; k < count; k++)
                {
                    output[op++] = output[reference++];
                }
            }
        }
        Array.Resize(ref output, op);
        return output;
    }

    static int Hash(byte[] b, int i)
    {
        uint v = (uint)((b[i] << 16) | (b[i + 1] << 8) | b[i + 2]);
        return (int)((v * 2654435761u) >> (32 - HashLog));
    }

    static void WriteLiterals(MemoryStream output, byte[] input, int from, int to)
    {
        while (from < to)
        {
            int count = Math.Min(MaxLiteral, to - from);
            output.WriteByte((byte)(count - 1));
            output.Write(input, from, count);
            from += count;
        }
    }

    static void Ensure(ref byte[] buffer, int size)
    {
        if (size > buffer.Length)
        {
            Array.Resize(ref buffer, Math.Max(size, buffer.Length * 2));
        }
    }
}
