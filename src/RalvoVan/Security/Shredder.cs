/*
 * Overwrites files in place with one or more passes of fixed, three-byte-cycle or random bytes,
 * then deletes them, and removes emptied directory trees. ShredFile clears the read-only flag and
 * dispatches on ShredMethod to a method that chains passes. Each pass goes through
 * ShredFileByByte, ShredFileByGutmannByte or ShredFileByRandomByte, and each of these writes
 * exactly the current file length as 8192-byte blocks plus a remainder. Fixed and three-byte
 * patterns come from a per-instance Hashtable cache, so those passes cannot run on an instance
 * after Dispose. ShredDirectory first shreds every file, working from the deepest level up, and
 * only then removes the directories, because ShredEmptyDirectory throws on any directory that
 * still holds files.
 */
using System;
using System.IO;
using System.Threading;
using RalvoVan.Utilities;

namespace RalvoVan.Security
{
	/// <summary>
    /// This class is used for perform the shred operations.
	/// </summary>
    public class Shredder:IDisposable
	{
        /// <summary>
        /// The callback function when the shredder is shreading file or folder
        /// </summary>
        /// <param name="pathName"></param>
        public delegate void CallbackProgress(string pathName);
		/// <summary>
		/// The shred methods
		/// </summary>
		public enum ShredMethod
		{
			/// <summary>
			/// Each value maps to the private method of the same name in ShredFile's switch. The
			/// members after Simple take consecutive values 1 through 12, so inserting or
			/// reordering members changes the numeric value of every later one.
			/// </summary>
			Simple = 0,
            British_HMG_IS5_Base_Line,
            Russian_GOST_P50739,
            US_Air_Force_5020,
            British_HMG_IS5_Enhanced,
            US_DOD_5220_22_M,
            US_Army_AR380_19,
            German_VSITR,
            Canadian_RCMP_TSSIT_OPS_II,
            USDOD_5220_22_M_E_C_E,
            Bruce_Schneier,
            Peter_Gutmann_Lite,
            Peter_Gutmann
		}
        /// <summary>
        /// This is the default file block size
        /// </summary>
		internal const int fileBlock = 8192;
        /// <summary>
        /// The cached bytes
        /// </summary>
        private System.Collections.Hashtable cachedBytes = new System.Collections.Hashtable();

        /// <summary>
        /// Construct Shredder
        /// </summary>
        public Shredder()
		{
 			
		}
		#region Public Functions
        /// <summary>
        /// Shred a individual file
        /// </summary>
		/// <param name="fileInfo">File information </param>
		/// <param name="shredMethod">The shred Method</param>
		/// <param name="callbackProgress">The function called when shredding folder or file</param>
		/// <returns>True or false</returns>
		public Boolean ShredFile(FileInfo fileInfo, ShredMethod shredMethod, CallbackProgress callbackProgress)
		{
            // Every exception inside this try is rethrown as an IOException that names the file.
            // This includes an exception from a pass or from the final delete. The inner exception
            // is the innermost one from GetBaseException, not the direct one.
            try
            {

                // Only the ReadOnly bit is removed, and the other attributes are kept. Without
                // this, File.OpenWrite in the passes and the final File.Delete would fail on a
                // read-only file. The flag stays cleared if a later step throws.
                if ((fileInfo.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    FileAttributes fileAttributes = fileInfo.Attributes & ~FileAttributes.ReadOnly;
                    File.SetAttributes(fileInfo.FullName, fileAttributes);
                }
                // There is no default case. A value outside the enum runs no pass, and the file is
                // then deleted without being overwritten.
                switch (shredMethod)
                {
                    case Shredder.ShredMethod.Simple:
                        this.Simple(fileInfo, callbackProgress);
                        break;
                    case Shredder.ShredMethod.British_HMG_IS5_Base_Line:
                        this.British_HMG_IS5_Base_Line(fileInfo, callbackProgress);
                        break;
                    case Shredder.ShredMethod.Russian_GOST_P50739:
                        Shredder.Russian_GOST_P50739(fileInfo, callbackProgress);
                        break;
                    case Shredder.ShredMethod.US_Air_Force_5020:
                        this.US_Air_Force_5020(fileInfo, callbackProgress);
                        break;
                    case Shredder.ShredMethod.British_HMG_IS5_Enhanced:
                        this.British_HMG_IS5_Enhanced(fileInfo, callbackProgress);
                        break;
                    case Shredder.ShredMethod.US_DOD_5220_22_M:
                        this.US_DOD_5220_22_M(fileInfo, callbackProgress);
                        break;
                    case Shredder.ShredMethod.US_Army_AR380_19:
                        this.US_Army_AR380_19(fileInfo, callbackProgress);
                        break;
                    case Shredder.ShredMethod.German_VSITR:
                        this.German_VSITR(fileInfo, callbackProgress);
                        break;
                    case Shredder.ShredMethod.Canadian_RCMP_TSSIT_OPS_II:
                        this.Canadian_RCMP_TSSIT_OPS_II(fileInfo, callbackProgress);
                        break;
                    case Shredder.ShredMethod.USDOD_5220_22_M_E_C_E:
                        this.USDOD_5220_22_M_E_C_E(fileInfo, callbackProgress);
                        break;
                    case Shredder.ShredMethod.Bruce_Schneier:
                        this.Bruce_Schneier(fileInfo, callbackProgress);
                        break;
                    case Shredder.ShredMethod.Peter_Gutmann_Lite:
                        this.Peter_Gutmann_Lite(fileInfo, callbackProgress);
                        break;
                    case Shredder.ShredMethod.Peter_Gutmann:
                        this.Peter_Gutmann(fileInfo, callbackProgress);
                        break;
                }
                // The delete runs only after every pass of the chosen method has returned. A pass
                // that throws leaves the file on disk, overwritten up to that point.
                File.Delete(fileInfo.FullName);
            }
            catch (Exception Ex)
            {
                throw new IOException(string.Format("Error occurred when shredding {0}.", fileInfo.FullName), Ex.GetBaseException());
            }
            // The result is true whenever this line is reached. Failure is reported only by
            // exception.
            return true;
		}
		
        /// <summary>
        /// Shred a individual file
        /// </summary>
		/// <param name="fullFillName">The full file name</param>
		/// <param name="shredMethod">The shred Method</param>
		/// <param name="callbackProgress">The function called when shredding folder or file</param>
		/// <returns>True or false</returns>
		public Boolean ShredFile(String fullFillName, ShredMethod shredMethod, CallbackProgress callbackProgress)
		{
			// This check runs outside ShredFile's try, so a missing file surfaces as
			// FileNotFoundException rather than as the wrapped IOException.
			if(!File.Exists(fullFillName))
				throw new FileNotFoundException(string.Format("File {0} doesn't exist.", fullFillName));
			FileInfo fileInfo = new FileInfo(fullFillName);
			return ShredFile(fileInfo, shredMethod, callbackProgress);
		}
		#endregion
		#region Shred Specified Methods
        /// <summary>
        /// Shred the file with shred method Simple
        /// </summary>
		/// <param name="fileInfo"></param>
		/// <param name="callbackProgress">The function called when shredding folder or file</param>
		private void Simple(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			// This is one pass of 0xFF over the whole file. The multi-pass methods reuse Simple
			// and British_HMG_IS5_Base_Line (0x00) as their fixed FF and 00 steps.
			ShredFileByByte(fileInfo, callbackProgress, 0xff);
		}
        /// <summary>
        /// Shred the file with British_HMG_IS5_Base_Line method
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="callbackProgress">The function called when shredding folder or file</param>
		private void British_HMG_IS5_Base_Line(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			ShredFileByByte(fileInfo, callbackProgress, 0x00);
		}
		/// <param name="fileInfo"></param>
		/// <param name="callbackProgress">The function called when shredding folder or file</param>
		private static void Russian_GOST_P50739(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			// The method is static because a random pass uses no instance state such as the byte
			// cache.
			ShredFileByRandomByte(fileInfo, callbackProgress);
		}
		/// <summary>
		/// Returns an 8192-byte array filled with byte2write. The array is built once per distinct
		/// byte and stored under a key such as "key170" for 0xAA. Callers copy the result into
		/// their own buffer, so the cached array is shared by all passes and files of this
		/// instance. Repeated calls with the same byte return that same stored array.
		/// </summary>
		private byte[] CacheBytes ( byte byte2write)
		{
			string key = "key" + byte2write;
			byte[] bytes = new byte[fileBlock];
			if (!this.cachedBytes.ContainsKey(key))
			{
				for (int i = 0; i < fileBlock; i++)
				{
					bytes[i] = byte2write;
				}
				this.cachedBytes.Add(key, bytes);
				return bytes;
			}
			else
			{
				return (byte[])this.cachedBytes[key];
			}
		}
		/// <summary>
		/// Builds the cycle byte2write1, byte2write2, byte2write3 repeated across 8192 bytes. It is
		/// cached under a key such as "key146_73_36" for 0x92, 0x49, 0x24, and the underscores keep
		/// these keys apart from the single-byte keys of CacheBytes. Because 8192 = 3 × 2730 + 2,
		/// every block ends on byte2write1 followed by byte2write2.
		/// </summary>
		private byte[] CacheBytesForGutmann(byte byte2write1, byte byte2write2, byte byte2write3)
		{
			string key = "key" + byte2write1 + "_" + byte2write2 + "_" + byte2write3;
			byte[] bytes = new byte[fileBlock];
			// i starts at 1 so index 0 receives byte2write1. It then cycles 1, 2, 3, 1 for each
			// following index.
			int i = 1;
			if (!this.cachedBytes.ContainsKey(key))
			{
				for (int j = 0; j < fileBlock; j++)
				{
					switch (i) 
					{
						case 1: bytes[j] = byte2write1;	i = 2; break;
						case 2: bytes[j] = byte2write2;	i = 3; break;
						case 3: bytes[j] = byte2write3; i = 1;	break;
					}
				}
				this.cachedBytes.Add(key, bytes);
				return bytes;
			}
			else
			{
				return (byte[])this.cachedBytes[key];
			}
		}

		/// <summary>
		/// Runs one overwrite pass with the three-byte cycle. The block and the remainder each
		/// start the cycle at byte2write1, so the cycle restarts at every 8192-byte boundary. For
		/// example, a 10000-byte file gets one block and a 1808-byte tail that again begins with
		/// byte2write1.
		/// </summary>
		private void ShredFileByGutmannByte(FileInfo fileInfo, CallbackProgress callbackProgress, byte byte2write1, byte byte2write2, byte byte2write3)
		{
			long fileSize = fileInfo.Length;
			// Splits the length into whole blocks and a tail. A 20000-byte file gives numBlock 2
			// and remainder 3616, and 2 × 8192 + 3616 = 20000, so the pass writes exactly the
			// original length. An empty file gives 0 and 0, so the pass writes nothing but still
			// reports progress and opens the file.
			int remainder = (int)(fileSize % fileBlock);
			byte[] blockBytes = new byte[fileBlock];
			byte[] remainderBytes = new byte[remainder];
			long numBlock = (int)(fileSize / fileBlock);
			// The cache entry is only read here. The pass writes from its own copy in blockBytes.
			CacheBytesForGutmann(byte2write1, byte2write2, byte2write3).CopyTo(blockBytes, 0);
			int i = 1;
			for (int j = 0; j < remainder; j++)
			{
				switch (i) 
				{
					case 1: remainderBytes[j] = byte2write1;	i = 2; break;
					case 2: remainderBytes[j] = byte2write2;	i = 3; break;
					case 3: remainderBytes[j] = byte2write3; i = 1;	break;
				}
			}
			// Progress is reported once per pass, with the full path, before the file is opened. A
			// method of N passes therefore calls back N times for the same file.
			if(callbackProgress != null)
				callbackProgress(fileInfo.FullName);
			using Stream wrt = File.OpenWrite(fileInfo.FullName);
			// File.OpenWrite opens the existing file at position 0 without truncating it. These
			// writes therefore replace the old bytes in place and leave the length unchanged.
			// Flushing after each block hands it to the operating system before the next one is
			// written.
			for (long j = 0; j < numBlock; j++)
			{
				wrt.Write(blockBytes, 0, fileBlock);
				wrt.Flush();
			}
			// The tail is written last, so the stream ends exactly at the old length. When
			// remainder is 0, this writes nothing.
			wrt.Write(remainderBytes, 0, remainder);
			wrt.Close();
			wrt.Dispose();
		}
		/// <summary>
		/// This is the single-byte pass behind every fixed-value step, from Simple to the 0x00–0xFF
		/// sweep in Peter_Gutmann. Its block comes from CacheBytes, and its remainder is filled
		/// directly with the same byte.
		/// </summary>
		private void ShredFileByByte(FileInfo fileInfo, CallbackProgress callbackProgress, byte byte2write)
		{
			long fileSize = fileInfo.Length;
			int remainder = (int)(fileSize % fileBlock);
			byte[] blockBytes = new byte[fileBlock];
			byte[] remainderBytes = new byte[remainder];
			long numBlock = (int)(fileSize / fileBlock);
			CacheBytes(byte2write).CopyTo(blockBytes, 0);
			for (int i = 0; i < remainder; i++)
			{
				remainderBytes[i] = byte2write;
			}
			// As in the other passes, the callback fires before the stream opens, so it sees the
			// file still holding the previous pass's content.
			if(callbackProgress != null)
				callbackProgress(fileInfo.FullName);
			using Stream wrt = File.OpenWrite(fileInfo.FullName);
			for (long i = 0; i < numBlock; i++)
			{
				wrt.Write(blockBytes, 0, fileBlock);
				wrt.Flush();
			}
			wrt.Write(remainderBytes, 0, remainder);
			wrt.Close();
			wrt.Dispose();
		}
		/// <summary>
		/// Draws 8192 random bytes once and writes that same block for every whole block of the
		/// file, followed by a separately drawn tail. For a 20000-byte file, the first two
		/// 8192-byte spans are identical. Needing no cache, it still runs after Dispose.
		/// </summary>
		private static void ShredFileByRandomByte(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			long fileSize = fileInfo.Length;
			int remainder = (int)(fileSize % fileBlock);
			byte[] blockBytes = new byte[fileBlock];
			byte[] remainderBytes = new byte[remainder];
			long numBlock = (int)(fileSize / fileBlock);
			// Each RandomByte call takes the lock in RandomNumber and reads 4 fresh bytes from the
			// generator. One pass therefore makes 8192 plus remainder such calls.
			for (int i = 0; i < fileBlock; i++)
			{
				blockBytes[i] = RandomByte();
			}
			for (int i = 0; i < remainder; i++)
			{
				remainderBytes[i] = RandomByte();
			}
			if(callbackProgress != null)
				callbackProgress(fileInfo.FullName);
			using Stream wrt = File.OpenWrite(fileInfo.FullName);
			for (long i = 0; i < numBlock; i++)
			{
				wrt.Write(blockBytes, 0, fileBlock);
				wrt.Flush();
			}
			wrt.Write(remainderBytes, 0, remainder);
			wrt.Close();
			wrt.Dispose();
		}

		/// <summary>
		/// Runs three passes in order: 0xFF, 0x00, 0xAA. The for/switch runs each case exactly once
		/// in index order, so the pass order is the case order. Adding a pass to any of these
		/// methods means raising the loop bound as well as adding a case.
		/// </summary>
		private void US_Air_Force_5020(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			for (int i = 0; i < 3; i++)
			{
				switch (i) 
				{
					case 0: Simple(fileInfo, callbackProgress); continue;
					case 1: British_HMG_IS5_Base_Line(fileInfo, callbackProgress); continue;
					case 2: ShredFileByByte(fileInfo, callbackProgress, 0xAA); continue;
				}
			}
		}
		/// <summary>
		/// Runs three passes: random, then 0x4B, then its bitwise complement 0xB4.
		/// </summary>
		private void US_Army_AR380_19(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			for (int i = 0; i < 3; i++)
			{
				switch (i)
				{
					case 0: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 1: ShredFileByByte(fileInfo, callbackProgress, 0x4B); continue;
					case 2: ShredFileByByte(fileInfo, callbackProgress, 0xB4); continue;
				}
			}
		}
		/// <summary>
		/// Runs three passes: 0xFF, 0x00, 0x97. Only the last byte differs from US_Air_Force_5020.
		/// </summary>
		private void US_DOD_5220_22_M(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			for (int i = 0; i < 3; i++)
			{
				switch (i) 
				{
					case 0: Simple(fileInfo, callbackProgress); continue;
					case 1: British_HMG_IS5_Base_Line(fileInfo, callbackProgress); continue;
					case 2: ShredFileByByte(fileInfo, callbackProgress, 0x97); continue;
				}
			}
		}
		/// <summary>
		/// Runs three passes: 0xFF, 0x00, then random.
		/// </summary>
		private void British_HMG_IS5_Enhanced(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			for (int i = 0; i < 3; i++)
			{
				switch (i) 
				{
					case 0: Simple(fileInfo, callbackProgress); continue;
					case 1: British_HMG_IS5_Base_Line(fileInfo, callbackProgress); continue;
					case 2: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
				}
			}
		}
		/// <summary>
		/// RandomNumber.Next(0xff) returns a value from 0 to 254, which Convert.ToByte accepts
		/// without overflow.
		/// </summary>
		private static byte RandomByte()
		{
			return Convert.ToByte(RandomNumber.Next(0xff));
		}
		/// <summary>
		/// Runs seven passes: 0xFF and 0x00 alternating three times, then 0xAA.
		/// </summary>
		private void German_VSITR(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			for (int i = 0; i < 7; i++)
			{
				switch (i) 
				{
					case 0: Simple(fileInfo, callbackProgress); continue;
					case 1: British_HMG_IS5_Base_Line(fileInfo, callbackProgress); continue;
					case 2: Simple(fileInfo, callbackProgress); continue;
					case 3: British_HMG_IS5_Base_Line(fileInfo, callbackProgress); continue;
					case 4: Simple(fileInfo, callbackProgress); continue;
					case 5: British_HMG_IS5_Base_Line(fileInfo, callbackProgress); continue;
					case 6: ShredFileByByte(fileInfo, callbackProgress, 0xAA); continue;
				}
			}
		}
		/// <summary>
		/// Runs the same six alternating 0xFF/0x00 passes as German_VSITR, but the seventh pass is
		/// random instead of 0xAA.
		/// </summary>
		private void Canadian_RCMP_TSSIT_OPS_II(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			for (int i = 0; i < 7; i++)
			{
				switch (i) 
				{
					case 0: Simple(fileInfo, callbackProgress); continue;
					case 1: British_HMG_IS5_Base_Line(fileInfo, callbackProgress); continue;
					case 2: Simple(fileInfo, callbackProgress); continue;
					case 3: British_HMG_IS5_Base_Line(fileInfo, callbackProgress); continue;
					case 4: Simple(fileInfo, callbackProgress); continue;
					case 5: British_HMG_IS5_Base_Line(fileInfo, callbackProgress); continue;
					case 6: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
				}
			}
		}
		/// <summary>
		/// Runs seven passes: 0xD3, 0x2C, random, random, 0x95, 0x6A, random. Each fixed pair is a
		/// byte followed by its bitwise complement.
		/// </summary>
		private void USDOD_5220_22_M_E_C_E(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			for (int i = 0; i < 7; i++)
			{
				switch (i) 
				{
					case 0: ShredFileByByte(fileInfo, callbackProgress, 0xD3); continue;
					case 1: ShredFileByByte(fileInfo, callbackProgress, 0x2C); continue;
					case 2: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 3: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 4: ShredFileByByte(fileInfo, callbackProgress, 0x95); continue;
					case 5: ShredFileByByte(fileInfo, callbackProgress, 0x6A); continue;
					case 6: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
				}
			}
		}
		/// <summary>
		/// Runs seven passes: 0xFF, 0x00, then five random passes.
		/// </summary>
		private void Bruce_Schneier(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			for (int i = 0; i < 7; i++)
			{
				switch (i) 
				{
					case 0: Simple(fileInfo, callbackProgress); continue;
					case 1: British_HMG_IS5_Base_Line(fileInfo, callbackProgress); continue;
					case 2: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 3: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 4: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 5: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 6: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
				}
			}
		}
		/// <summary>
		/// Runs ten passes: random, 0x55, 0xAA, the three rotations of 0x92 0x49 0x24, 0x4B, 0xB4,
		/// 0xFF, 0x00.
		/// </summary>
		private void Peter_Gutmann_Lite(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			for (int i = 0; i < 10; i++)
			{
				switch (i) 
				{
					case 0: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 1: ShredFileByByte(fileInfo, callbackProgress, 0x55); continue;
					case 2: ShredFileByByte(fileInfo, callbackProgress, 0xAA); continue;
					case 3: ShredFileByGutmannByte(fileInfo, callbackProgress, 0x92, 0x49, 0x24); continue;
					case 4: ShredFileByGutmannByte(fileInfo, callbackProgress, 0x49, 0x24, 0x92); continue;
					case 5: ShredFileByGutmannByte(fileInfo, callbackProgress, 0x24, 0x92, 0x49); continue;
					case 6: ShredFileByByte(fileInfo, callbackProgress, 0x4B); continue;
					case 7: ShredFileByByte(fileInfo, callbackProgress, 0xB4); continue;
					case 8: Simple(fileInfo, callbackProgress); continue;
					case 9: British_HMG_IS5_Base_Line(fileInfo, callbackProgress); continue;
				}
			}
		}
		/// <summary>
		/// Runs thirty-five passes: four random, 0x55, 0xAA, the three rotations of 0x92 0x49 0x24,
		/// and sixteen single-byte passes from 0x00 to 0xFF. These are followed by the three
		/// rotations each of 0x92 0x49 0x24 and 0x6D 0xB6 0xDB, then four random passes. The
		/// callback fires 35 times for each file.
		/// </summary>
		private void Peter_Gutmann(FileInfo fileInfo, CallbackProgress callbackProgress)
		{
			// oneBitStart drives cases 9 to 24. Case 9 writes 0x00, and each later case adds 17
			// before writing, so case 10 writes 0x11, case 11 writes 0x22, and case 24 writes 15 ×
			// 17 = 255 = 0xFF. The sweep depends on the cases running in order.
			byte oneBitStart = 0x00;
			for (int i = 0; i < 35; i++)
			{
				switch (i) 
				{
					case 0: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 1: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 2: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 3: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 4: ShredFileByByte(fileInfo, callbackProgress, 0x55); continue;
					case 5: ShredFileByByte(fileInfo, callbackProgress, 0xAA); continue;
					case 6: ShredFileByGutmannByte(fileInfo, callbackProgress, 0x92, 0x49, 0x24); continue;
					case 7: ShredFileByGutmannByte(fileInfo, callbackProgress, 0x49, 0x24, 0x92); continue;
					case 8: ShredFileByGutmannByte(fileInfo, callbackProgress, 0x24, 0x92, 0x49); continue;
					case 9: ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					// Compound addition on a byte wraps modulo 256. The largest value reached here
					// is 0xFF, so no wrap occurs.
					case 10: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					case 11: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					case 12: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					case 13: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					case 14: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					case 15: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					case 16: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					case 17: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					case 18: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					case 19: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					case 20: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					case 21: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					case 22: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					case 23: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); continue;
					// The value is reset to 0x00 after the 0xFF pass.
					case 24: oneBitStart += 17; ShredFileByByte(fileInfo, callbackProgress, oneBitStart); 	oneBitStart = 0x00;	continue;
					// These three rotations repeat those of cases 6 to 8. The next three use 0x6D,
					// 0xB6, 0xDB, the bitwise complements of 0x92, 0x49, 0x24.
					case 25: ShredFileByGutmannByte(fileInfo, callbackProgress, 0x92, 0x49, 0x24); continue;
					case 26: ShredFileByGutmannByte(fileInfo, callbackProgress, 0x49, 0x24, 0x92); continue;
					case 27: ShredFileByGutmannByte(fileInfo, callbackProgress, 0x24, 0x92, 0x49); continue;
					case 28: ShredFileByGutmannByte(fileInfo, callbackProgress, 0x6D, 0xB6, 0xDB); continue;
					case 29: ShredFileByGutmannByte(fileInfo, callbackProgress, 0xB6, 0xDB, 0x6D); continue;
					case 30: ShredFileByGutmannByte(fileInfo, callbackProgress, 0xDB, 0x6D, 0xB6); continue;
					case 31: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 32: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 33: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
					case 34: ShredFileByRandomByte(fileInfo, callbackProgress); continue;
				}
			}
		}
		#endregion
        /// <summary>
        /// Dispose the resourse
        /// </summary>
        public void Dispose()
        {
            // Dropping the Hashtable releases the cached blocks. After this, CacheBytes and
            // CacheBytesForGutmann throw NullReferenceException, which ShredFile turns into
            // IOException. Russian_GOST_P50739, which is random-only, still runs.
            this.cachedBytes = null;
        }

		#region Shred Directory
        /// <summary>
        /// Shred the directory
        /// </summary>
        /// <param name="DirFullPath">The directory's pathname</param>
        /// <param name="recursive">whether it's recursive</param>
        /// <param name="callbackProgress">The callback function when it erases files </param>
        public void ShredEmptyDirectory(String DirFullPath, Boolean recursive, CallbackProgress callbackProgress)
        {
            if (DirFullPath == null)
                throw new ArgumentNullException("DirFullPath");
            DirectoryInfo directoryInfo = new DirectoryInfo(DirFullPath);
            this.ShredEmptyDirectory(directoryInfo, recursive, callbackProgress);
        }
        /// <summary>
        /// Shred the directory
        /// </summary>
        /// <param name="directoryInfo">The direcotry information</param>
        /// <param name="recursive">whether it's recursive</param>
        /// <param name="callbackProgress">The callback function when it erases files </param>
        public void ShredEmptyDirectory(DirectoryInfo directoryInfo, Boolean recursive, CallbackProgress callbackProgress)
        {
            if (directoryInfo == null)
                throw new ArgumentNullException("directoryInfo");
            // With recursive set, the directory and all its subdirectories are removed from the
            // deepest level up. Otherwise the directory must already contain no files and no
            // subdirectories, or IOException is thrown.
            if (recursive)
                Shredder.ShredEmptyRecurssiveDirectory(directoryInfo, callbackProgress);
            else
                Shredder.ShredEmptyDirectory(directoryInfo);
        }
		/// <summary>
		/// Shred the directory recursively
		/// </summary>
		/// <param name="directory2Shred">The directory to shred</param>
        /// <param name="callbackProgress">The callback function when erasing empty recurssive directory</param>
		internal static void ShredEmptyRecurssiveDirectory(DirectoryInfo directory2Shred, CallbackProgress callbackProgress)
		{
			// A directory that no longer exists is skipped silently here, whereas the
			// non-recursive path throws DirectoryNotFoundException. Any file left anywhere in the
			// tree makes ShredEmptyDirectory throw IOException, so files must be shredded first,
			// as ShredDirectory does.
			if (directory2Shred.Exists)
			{
				if (directory2Shred.GetDirectories().Length == 0)
				{
					ShredEmptyDirectory(directory2Shred);
				}
				else
				{
					DirectoryInfo[] directories = directory2Shred.GetDirectories();
					// Children are handled last-to-first, and each is fully removed before the
					// next. The parent is therefore empty when it is removed after the loop.
					int i = directories.Length - 1;
					for (; i >= 0; i--)
					{
						DirectoryInfo subDirectoryInfo = directories[i];
                        ShredEmptyRecurssiveDirectory(subDirectoryInfo, callbackProgress);
					}
					ShredEmptyDirectory(directory2Shred);
				}
			}
		}
        /// <summary>
        /// Shred the directory
        /// </summary>
        /// <param name="DirFullPath">The directory's path</param>
        internal static void ShredEmptyDirectory(String DirFullPath)
        {
            if (DirFullPath == null)
                throw new ArgumentNullException("DirFullPath");
            DirectoryInfo directoryInfo = new DirectoryInfo(DirFullPath);
            ShredEmptyDirectory(directoryInfo);
        }
		/// <summary>
		/// Shred the directory
		/// </summary>
		/// <param name="directoryInfo">The directory to Shred</param>
		internal static void ShredEmptyDirectory(DirectoryInfo directoryInfo)
		{
			if (directoryInfo == null)
				throw new ArgumentNullException("directoryInfo");
			if(directoryInfo.Exists == false)
				throw new DirectoryNotFoundException(string.Format("Directory {0} doesn't exist.", directoryInfo.FullName));
			// Both listings are checked, so only a directory with no entries at all is removed.
			if (directoryInfo.GetDirectories().Length > 0 || directoryInfo.GetFiles().Length > 0)
				throw new IOException(string.Format("Directory {0} " + "is not empty.", directoryInfo.FullName));
			// rename the directory to prevent 
			string renamewhileDeletingDirectory = String.Concat(directoryInfo.Parent.FullName, 
				Path.DirectorySeparatorChar, Guid.NewGuid().ToString());
			// The directory is first moved to a sibling under the same parent, named by a new
			// GUID. The renamed directory is then the one deleted, so the original path is gone as
			// soon as MoveTo returns.
			if(!Directory.Exists(renamewhileDeletingDirectory))
			{
				// move the directory, this will help to prevent the synchorinzation between threads
				directoryInfo.MoveTo(renamewhileDeletingDirectory);
			}
			else
			{
				// this strange case is quite impossible to happend
				directoryInfo.Delete(true);
			}
			// find the information for rename directory
			DirectoryInfo emptyDir = new DirectoryInfo(renamewhileDeletingDirectory);
			// if can't find directory by accident, jump out
			if(!emptyDir.Exists)
				return;
			// delete the object
			try
			{
				// A non-recursive Delete throws IOException if the directory has gained an entry
				// or is in use. That case falls through to the retry loop below.
				emptyDir.Delete(false);
			}
			catch(IOException)
			{
				// The delete is retried every 250 ms while the directory still exists. If the 21st
				// retry (after about 5 seconds) also fails, its exception propagates.
				int k = 0;
				while(emptyDir.Exists)
				{
					if(k++ > 20)
						return;
					Thread.Sleep(250);
					try
					{
						emptyDir.Delete(false);
					}
					catch(IOException) when (k <= 20)
					{
					}
				}
			}
		}
		
		#endregion
		#region Shred File in Directory
        /// <summary>
        /// Shred files in directory
        /// </summary>
        /// <param name="directoryInfo">the information of directory</param>
        /// <param name="shredMethod">The shred Method</param>
        /// <param name="filePattern">The file pattern</param>
        /// <param name="recursive">whether it's recursively </param>
        /// <param name="callbackProgress">The callback function when erasing files</param>
        public void ShredFilesInDirectory(DirectoryInfo directoryInfo, ShredMethod shredMethod, String[] filePattern, Boolean recursive, CallbackProgress callbackProgress)
        {
            // Only this public entry checks that the directory exists. The recursive helper skips
            // missing subdirectories silently.
            if (directoryInfo == null)
                throw new ArgumentNullException("directoryInfo");
            if (directoryInfo.Exists == false)
                throw new DirectoryNotFoundException(string.Format("Directory {0} doesn't exist.", directoryInfo.FullName));
            if (recursive)
            {
                this.ShredFilesRecurssiveDir(directoryInfo, shredMethod, filePattern, callbackProgress);
            }
            else
            {
                this.ShredFilesInDirectory(directoryInfo, shredMethod, filePattern, callbackProgress);
            }
        }
		/// <param name="directoryInfo">The current directory</param>
		/// <param name="shredMethod">The shred method</param>
		/// <param name="filePattern">The file pattern</param>
		/// <param name="callbackProgress">The function called when shredding folder or file</param>
		internal void ShredFilesInDirectory(DirectoryInfo directoryInfo, ShredMethod shredMethod, String[] filePattern, CallbackProgress callbackProgress)
		{
			// Each pattern gets its own GetFiles call after the previous pattern's files are
			// already deleted. Overlapping patterns such as "*" and "*.txt" therefore never shred
			// the same file twice. An empty array shreds nothing.
			foreach (String pattern in filePattern)
			{
				// GetFiles with a pattern searches only this directory, not its subdirectories.
				FileInfo[] fileInfo = directoryInfo.GetFiles(pattern);
				foreach (FileInfo fi in fileInfo)
				{
                    // it's better not to callback the function when doing recurssive directory operation
                    ShredFile(fi, shredMethod, null);
				}
			}
		}
        /// <summary>
        /// Shred files recurrsively
        /// </summary>
        /// <param name="directoryInfo">directory information</param>
        /// <param name="shredMethod">The shred Method</param>
        /// <param name="filePattern">The file pattern</param>
        /// <param name="callbackProgress">The function called when shredding folder or file</param>
		internal void ShredFilesRecurssiveDir(DirectoryInfo directoryInfo, ShredMethod shredMethod, String[] filePattern, CallbackProgress callbackProgress)
		{
			if (directoryInfo.Exists)
			{
				// Subdirectories are processed before this directory's own files, so shredding
				// proceeds from the deepest level up. A directory that is missing when it is
				// reached is skipped.
				DirectoryInfo[] subDirectories = directoryInfo.GetDirectories();
				foreach (DirectoryInfo subDirectoryInfo in subDirectories)
				{
					ShredFilesRecurssiveDir(subDirectoryInfo, shredMethod, filePattern, callbackProgress);
				}
				ShredFilesInDirectory(directoryInfo, shredMethod, filePattern, callbackProgress);
			}
		}
		#endregion
	
		#region Shred Directory
        /// <summary>
        /// Shred the directory
        /// </summary>
        /// <param name="directoryInfo">The information of directory </param>
        /// <param name="shredMethod">The shred Method</param>
        /// <param name="callbackProgress">The callback function when erasing files</param>
		public void ShredDirectory(DirectoryInfo directoryInfo, ShredMethod shredMethod, CallbackProgress callbackProgress)
		{
			if (directoryInfo == null)
				throw new ArgumentNullException("directoryInfo");
            if (directoryInfo.Exists == false)
                throw new DirectoryNotFoundException(string.Format("Directory {0} doesn't exist.", directoryInfo.FullName));
            // The single "*" pattern matches every file, so the whole tree is shredded with one
            // method before any directory is touched.
            string[] filePattern = new String[] { "*" };
            this.ShredFilesRecurssiveDir(directoryInfo, shredMethod, filePattern, callbackProgress);
            // Directory removal includes the root itself, not just its subdirectories. An
            // exception from any file stops the file walk before this line, leaving all
            // directories in place.
            ShredEmptyRecurssiveDirectory(directoryInfo, callbackProgress);

		}
		#endregion
	}
}
