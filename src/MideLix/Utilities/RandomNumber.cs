using System;
using System.Security.Cryptography;
namespace MideLix.Utilities
{
    /// <summary>
    /// Integers drawn from the cryptographic RNG of the platform.
    /// </summary>
    public static class RandomNumber
    {
        private static readonly RNGCryptoServiceProvider _Random = new RNGCryptoServiceProvider();
        private static readonly byte[] bytes = new byte[4];

        /// <summary>
        /// Picks random integer from 0 to max
        /// </summary>
        public static int Next(int max)
        {
            int value;
            if (max <= 0)
            {
                throw new ArgumentOutOfRangeException("max");
            }
            // The 4-byte buffer is static and shared by all callers, so it is filled and read
            // under a lock.
            lock (bytes)
            {
                _Random.GetBytes(bytes);
                // The result lies in the range 0 to max-1. A negative remainder is made positive by
                // flipping its sign; int.MinValue % max is always larger than -max, so this cannot
                // overflow.
                value = BitConverter.ToInt32(bytes, 0) % max;
            }
            if (value < 0)
            {
                value = -value;
            }
            return value;
        }
    }
}
