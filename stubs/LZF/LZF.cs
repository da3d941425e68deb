// Stands in for the LZF class (the LZF compression format of liblzf): DecompressBytes on whole
// buffers. GameConfig reads its packed config files with it.
using System;
using System.IO;

public class LZF
{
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

    static void Ensure(ref byte[] buffer, int size)
    {
        if (size > buffer.Length)
        {
            Array.Resize(ref buffer, Math.Max(size, buffer.Length * 2));
        }
    }
}
