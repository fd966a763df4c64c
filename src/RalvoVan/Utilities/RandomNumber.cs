using System;
using System.Security.Cryptography;

namespace RalvoVan.Utilities
{
	/// <summary>
	/// Random Number Utilities
	/// </summary>
	public static class RandomNumber
	{
		/// <summary>
		/// Both fields are static and shared by every caller of Next, so the buffer is filled and
		/// read under a lock.
		/// </summary>
		private static readonly RNGCryptoServiceProvider _Random = new RNGCryptoServiceProvider();
		private static readonly byte[] bytes = new byte[4];
        /// <summary>
        /// The next number
        /// </summary>
        /// <param name="max">The maximum number</param>
        /// <returns></returns>
		public static int Next(int max)
		{
			if (max <= 0)
				throw new ArgumentOutOfRangeException("max");
			int rand;
			lock (bytes)
			{
				_Random.GetBytes(bytes);
				// Returns 0 to max - 1. The remainder takes the sign of the random int, so a negative
				// result is negated into range. For example, -7 % 5 is -2, which becomes 2.
				rand = BitConverter.ToInt32(bytes, 0) % max;
			}
			if (rand < 0 )
				rand = -rand;

			return rand;
		}

	}
	
}
