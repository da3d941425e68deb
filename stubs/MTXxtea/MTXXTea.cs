// Stands in for MTXxtea.MTXXTea: the standard XXTEA block cipher (a 128-bit key from the key text's
// UTF-8 bytes, zero-padded or cut to 16 bytes; the plain length is stored in the last word), used
// for the save file user.db and the purchase record.
using System;
using System.Text;

namespace MTXxtea
{
    public static class MTXXTea
    {
        const uint Delta = 0x9E3779B9;

        public static byte[] Encrypt(string data, string key)
        {
            return Encrypt(Encoding.UTF8.GetBytes(data), Encoding.UTF8.GetBytes(key));
        }

        public static byte[] Decrypt(byte[] data, string key)
        {
            return Decrypt(data, Encoding.UTF8.GetBytes(key));
        }

        public static string DecryptToString(byte[] data, string key)
        {
            byte[] plain = Decrypt(data, key);
            return plain == null ? null : Encoding.UTF8.GetString(plain);
        }

        static byte[] Encrypt(byte[] data, byte[] key)
        {
            if (data.Length == 0)
            {
                return data;
            }
            return ToBytes(Encrypt(ToWords(data, true), ToWords(FixKey(key), false)), false);
        }

        static byte[] Decrypt(byte[] data, byte[] key)
        {
            if (data == null || data.Length == 0)
            {
                return data;
            }
            return ToBytes(Decrypt(ToWords(data, false), ToWords(FixKey(key), false)), true);
        }

        static uint MX(uint sum, uint y, uint z, int p, uint e, uint[] k)
        {
            return (((z >> 5) ^ (y << 2)) + ((y >> 3) ^ (z << 4))) ^ ((sum ^ y) + (k[(p & 3) ^ e] ^ z));
        }

        static uint[] Encrypt(uint[] v, uint[] k)
        {
            int n = v.Length - 1;
            if (n < 1)
            {
                return v;
            }
            uint z = v[n], y, sum = 0, e;
            int p, q = 6 + 52 / (n + 1);
            while (0 < q--)
            {
                sum = unchecked(sum + Delta);
                e = sum >> 2 & 3;
                for (p = 0; p < n; p++)
                {
                    y = v[p + 1];
                    z = v[p] = unchecked(v[p] + MX(sum, y, z, p, e, k));
                }
                y = v[0];
                z = v[n] = unchecked(v[n] + MX(sum, y, z, p, e, k));
            }
            return v;
        }

        static uint[] Decrypt(uint[] v, uint[] k)
        {
            int n = v.Length - 1;
            if (n < 1)
            {
                return v;
            }
            uint z, y = v[0], e;
            int p, q = 6 + 52 / (n + 1);
            uint sum = unchecked((uint)(q * Delta));
            while (sum != 0)
            {
                e = sum >> 2 & 3;
                for (p = n; p > 0; p--)
                {
                    z = v[p - 1];
                    y = v[p] = unchecked(v[p] - MX(sum, y, z, p, e, k));
                }
                z = v[n];
                y = v[0] = unchecked(v[0] - MX(sum, y, z, p, e, k));
                sum = unchecked(sum - Delta);
            }
            return v;
        }

        static byte[] FixKey(byte[] key)
        {
            if (key.Length == 16)
            {
                return key;
            }
            var fixedKey = new byte[16];
            Array.Copy(key, fixedKey, Math.Min(key.Length, 16));
            return fixedKey;
        }

        static uint[] ToWords(byte[] data, bool includeLength)
        {
            int length = data.Length;
            int n = (length & 3) == 0 ? length >> 2 : (length >> 2) + 1;
            uint[] result;
            if (includeLength)
            {
                result = new uint[n + 1];
                result[n] = (uint)length;
            }
            else
            {
                result = new uint[n];
            }
            for (int i = 0; i < length; i++)
            {
                result[i >> 2] |= (uint)data[i] << ((i & 3) << 3);
            }
            return result;
        }

        static byte[] ToBytes(uint[] data, bool includeLength)
        {
            int n = data.Length << 2;
            if (includeLength)
            {
                int m = (int)data[data.Length - 1];
                n -= 4;
                if (m < n - 3 || m > n)
                {
                    return null;
                }
                n = m;
            }
            var result = new byte[n];
            for (int i = 0; i < n; i++)
            {
                result[i] = (byte)(data[i >> 2] >> ((i & 3) << 3));
            }
            return result;
        }
    }
}
