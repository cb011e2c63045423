using System;
using System.Text;

namespace GameClient.Utils
{
    static class Hash
    {
        public static Int64 HashFnv1a64(string s)
        {
            // need to get bytes to efficiently use a function written against byte values
            String text = s;
            // Hashing UTF-8 bytes keeps the result stable across platforms; an empty string
            // returns the offset basis unchanged.
            Byte[] buffer = Encoding.UTF8.GetBytes(text);
            const UInt64 fnv1_64_init = 0xcbf29ce484222325;
            const UInt64 fnv_64_prime = 0x100000001B3;
            UInt64 hash = fnv1_64_init;

            for (int i = 0; i < buffer.Length; i++)
            {
                hash ^= buffer[i];
                hash *= fnv_64_prime;
            }

            // The unsigned result is reinterpreted, so large hashes come out negative.
            return (Int64)hash;
        }
    }
}
