using System;
using System.Text;

namespace Common
{
    /// <summary>
    /// Light scrambling of settings data, so that saved settings are not plain text: each byte
    /// or char is XOR-ed with a pseudo-random sequence started from a seed. Not a protection.
    /// </summary>
    public static class DumbCrypt
    {
        // Next value of the sequence (linear congruential)
        private static int Next(ref int state)
        {
            state = unchecked(state * 214013 + 2531011);
            return (state >> 16) & 0xFFFF;
        }

        private static byte[] Crypt(byte[] data, int seed)
        {
            var result = new byte[data.Length];
            int state = seed;
            for (int i = 0; i < data.Length; i++)
                result[i] = (byte)(data[i] ^ Next(ref state));
            return result;
        }

        public static byte[] Encrypt(string text, int seed = 0)
        {
            return Crypt(Encoding.UTF8.GetBytes(text ?? ""), seed);
        }

        public static string Decrypt(byte[] data, int seed = 0)
        {
            return data == null ? null : Encoding.UTF8.GetString(Crypt(data, seed));
        }

        // Decrypts count chars in place
        public static void Decrypt(char[] chars, int start, int count, int seed)
        {
            int state = seed;
            for (int i = start; i < start + count; i++)
                chars[i] = (char)(chars[i] ^ Next(ref state));
        }

        // Base64 of the text after a check byte, scrambled
        public static string Encrypt64(string text, int seed = 0)
        {
            byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
            var data = new byte[plain.Length + 1];
            data[0] = Check(plain, 0, plain.Length);
            Buffer.BlockCopy(plain, 0, data, 1, plain.Length);
            return Convert.ToBase64String(Crypt(data, seed));
        }

        public static string Decrypt64(string text, int seed = 0)
        {
            byte[] data = Crypt(Convert.FromBase64String(text), seed);
            return data.Length == 0 ? "" : Encoding.UTF8.GetString(data, 1, data.Length - 1);
        }

        // As Decrypt64, but null where the text is no such data or the seed differs
        public static string Decrypt64WithCheck(string text, int seed = 0)
        {
            byte[] data;
            try
            {
                data = Crypt(Convert.FromBase64String(text), seed);
            }
            catch (FormatException)
            {
                return null;
            }
            if (data.Length == 0 || data[0] != Check(data, 1, data.Length - 1))
                return null;
            return Encoding.UTF8.GetString(data, 1, data.Length - 1);
        }

        private static byte Check(byte[] data, int start, int count)
        {
            int sum = 0x5A;
            for (int i = start; i < start + count; i++)
                sum = (sum * 31 + data[i]) & 0xFF;
            return (byte)sum;
        }
    }
}
