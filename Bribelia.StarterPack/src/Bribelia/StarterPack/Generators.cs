/*
 * Builds random strings from a character set using a cryptographic generator, with rejection
 * sampling so that each character is equally likely.
 */
using System;
using System.Security.Cryptography;

namespace Bribelia.StarterPack
{
    static class Generators
    {
        private static readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();
        private static char[] default_charset = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789".ToCharArray();

        public static string RandomString(int length, char[] charset = null)
        {
            if (charset == null)
                charset = default_charset;
            char[] result = new char[length];
            for (int i = 0; i < length; i++)
                result[i] = charset[NextIndex(charset.Length)];
            return new string(result);
        }

        private static int NextIndex(int max)
        {
            // An empty charset returns 0 here, and RandomString then throws when it indexes
            // charset[0].
            if (max <= 0)
                return 0;

            var buffer = new byte[4];
            // This is the largest multiple of max within uint range; for max 62 it is 4294967292,
            // so the top four values are drawn again and the rest split evenly into 62 residues.
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)max);
            uint value;
            do
            {
                rng.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            } while (value >= limit);

            return (int)(value % (uint)max);
        }
    }
}
