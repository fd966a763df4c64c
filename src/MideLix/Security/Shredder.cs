/*
 * Overwrites files in place and deletes them, and removes emptied directory trees. ShredFile
 * clears a set read-only bit, picks a pass method by ShredMethod, then deletes the file. Each pass
 * method is a fixed sequence of calls to three writers: one fill byte, a three-byte cycle, or
 * random bytes. Each writer rewrites the file from offset 0 for exactly its current length.
 * Fixed-pattern blocks are built once and kept in the instance's cachedBytes. ShredDirectory
 * shreds every file depth-first, then removes the emptied directories bottom-up, each by a rename
 * to a GUID name and a delete with retries.
 */
using System;
using System.Collections;
using System.IO;
using MideLix.Utilities;

namespace MideLix.Security
{
    /// <summary>
    /// Overwrites file contents in place with fixed, repeating or random byte patterns and then
    /// deletes the file; fixed-byte blocks are cached per instance in cachedBytes.
    /// </summary>
    public class Shredder : IDisposable
    {
        /// <summary>
        /// Size of every full write, 8192 bytes. A file of N bytes is written as N / 8192 full
        /// blocks plus one tail of N % 8192 bytes.
        /// </summary>
        internal const int fileBlock = 8 * 1024;
        /// <summary>
        /// Keys are "key" plus the decimal pattern bytes, e.g. "key170" for 0xAA or "key146_73_36"
        /// for 0x92, 0x49, 0x24. Values are 8192-byte arrays that callers copy and never write
        /// into.
        /// </summary>
        private Hashtable cachedBytes = new Hashtable();

        /// <summary>
        /// A value only selects a case in ShredFile. A number outside these members matches no
        /// case, so the file is deleted without any overwrite pass.
        /// </summary>
        public enum ShredMethod
        {
            Simple,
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
        /// Invoked with the file's full path once per overwrite pass, before the stream is opened.
        /// A 35-pass Peter_Gutmann shred therefore reports the same path 35 times; a null delegate
        /// is skipped.
        /// </summary>
        public delegate void CallbackProgress(string pathName);


        /// <summary>
        /// Returns true or throws. Any failure inside, including a missing file reported by Length,
        /// reaches the caller as an IOException whose inner exception is the innermost cause.
        /// </summary>
        public bool ShredFile(FileInfo fileInfo, ShredMethod shredMethod, CallbackProgress callbackProgress)
        {
            try
            {
                if ((fileInfo.Attributes & FileAttributes.ReadOnly) != 0)
                {
                    // ReadOnly has bit value 1 and is known to be set here, so subtracting 1
                    // clears just that bit; e.g. ReadOnly | Archive (33) becomes Archive (32).
                    // File.OpenWrite would otherwise be refused on a read-only file.
                    FileAttributes attributes = (FileAttributes)((int)fileInfo.Attributes - 1);
                    File.SetAttributes(fileInfo.FullName, attributes) ;
                }

                // Every pass method writes exactly fileInfo.Length bytes from offset 0, so the
                // file keeps its size through all passes until the delete below.
                switch (shredMethod)
                {
                    case ShredMethod.Simple:
                        Simple(fileInfo, callbackProgress);
                        break;
                    case ShredMethod.British_HMG_IS5_Base_Line:
                        British_HMG_IS5_Base_Line(fileInfo,callbackProgress);
                        break;
                    case ShredMethod.Russian_GOST_P50739:
                        Russian_GOST_P50739(fileInfo,callbackProgress);
                        break;
                    case ShredMethod.US_Air_Force_5020:
                        US_Air_Force_5020(fileInfo,callbackProgress);
                        break;
                    case ShredMethod.British_HMG_IS5_Enhanced:
                        British_HMG_IS5_Enhanced(fileInfo,callbackProgress);
                        break;
                    case ShredMethod.US_DOD_5220_22_M:
                        US_DOD_5220_22_M(fileInfo,callbackProgress);
                        break;
                    case ShredMethod.US_Army_AR380_19:
                        US_Army_AR380_19(fileInfo,callbackProgress);
                        break;
                    case ShredMethod.German_VSITR:
                        German_VSITR(fileInfo,callbackProgress);
                        break;
                    case ShredMethod.Canadian_RCMP_TSSIT_OPS_II:
                        Canadian_RCMP_TSSIT_OPS_II(fileInfo,callbackProgress);
                        break;
                    case ShredMethod.USDOD_5220_22_M_E_C_E:
                        USDOD_5220_22_M_E_C_E(fileInfo,callbackProgress);
                        break;
                    case ShredMethod.Bruce_Schneier:
                        Bruce_Schneier(fileInfo,callbackProgress);
                        break;
                    case ShredMethod.Peter_Gutmann_Lite:
                        Peter_Gutmann_Lite(fileInfo,callbackProgress);
                        break;
                    case ShredMethod.Peter_Gutmann:
                        Peter_Gutmann(fileInfo,callbackProgress);
                        break;
                }
                // Deletion happens only after all passes of the chosen method finish. An exception
                // in any pass skips it and leaves the file, partly overwritten, on disk.
                File.Delete(fileInfo.FullName);
            }
            catch (Exception e)
            {
                throw new IOException(string.Format("Error occurred when shredding {0}.", fileInfo.FullName), e.GetBaseException());
            }
            return true;
        }

        /// <summary>
        /// The existence check sits outside the other overload's try block, so a missing path
        /// surfaces as FileNotFoundException rather than wrapped in an IOException.
        /// </summary>
        public bool ShredFile(string fullFillName, ShredMethod shredMethod, CallbackProgress callbackProgress)
        {
            if (!File.Exists(fullFillName)) throw new FileNotFoundException(string.Format("File {0} doesn't exist.", fullFillName));
            FileInfo fileInfo = new FileInfo(fullFillName);
            return ShredFile(fileInfo, shredMethod, callbackProgress);
        }

        #region Algoritm implementation

        /// <summary>
        /// One pass of 0xFF; the multi-pass methods reuse it as their 0xFF step.
        /// </summary>
        private void Simple(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            ShredFileByByte(fileInfo, callbackProgress, 255);
        }

        /// <summary>
        /// One pass of 0x00, also reused as the 0x00 step by the multi-pass methods.
        /// </summary>
        private void British_HMG_IS5_Base_Line(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            ShredFileByByte(fileInfo, callbackProgress, 0);
        }

        /// <summary>
        /// One random pass. It can be static because the random writer touches no instance state.
        /// </summary>
        private static void Russian_GOST_P50739(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            ShredFileByRandomByte(fileInfo, callbackProgress);
        }
        /// <summary>
        /// Returns the 8192-byte block filled with byte2write, building and storing it on the first
        /// request for that byte. Later requests return the same stored array.
        /// </summary>
        private byte[] CacheBytes(byte byte2write)
        {
            string key = "key" + byte2write;
            byte[] fileByteBlock = new byte[fileBlock];
            if (!cachedBytes.ContainsKey(key))
            {
                for (int i = 0; i < fileBlock; i++)
                {
                    fileByteBlock[i] = byte2write;
                }
                cachedBytes.Add(key, fileByteBlock);
                return fileByteBlock;
            }
            else
            {
                return (byte[])cachedBytes[key];
            }
        }
        /// <summary>
        /// Same caching as CacheBytes, but the block cycles byte2write1, byte2write2, byte2write3
        /// from index 0. As 8192 = 3 × 2730 + 2, the block ends with byte2write1, byte2write2.
        /// </summary>
        private byte[] CacheBytesForGutmann(byte byte2write1, byte byte2write2, byte byte2write3)
        {
            string key = "key" + byte2write1 + "_" + byte2write2 + "_" + byte2write3;
            byte[] fileByteBlock = new byte[fileBlock];
            // Position 1 to 3 within the cycle; it advances once per byte and wraps from 3 back to
            // 1.
            int i = 1;
            if (!cachedBytes.ContainsKey(key))
            {
                for (int x = 0; x < fileBlock; x++)
                {
                    switch (i)
                    {
                        case 1:
                            fileByteBlock[x] = byte2write1;
                            i = 2;
                            break;
                        case 2:
                            fileByteBlock[x] = byte2write2;
                            i = 3;
                            break;
                        case 3:
                            fileByteBlock[x] = byte2write3;
                            i = 1;
                            break;
                    }


                }
                cachedBytes.Add(key, fileByteBlock);
                return fileByteBlock;
            }
            else
            {
                return (byte[])cachedBytes[key];
            }
        }

        /// <summary>
        /// Writes the three-byte cycle over the whole file: each full block is the cached cycle
        /// block, and the tail is built here with the cycle restarting at byte2write1. Because a
        /// block ends after byte2write2, each new block and the tail start again at byte2write1
        /// instead of continuing with byte2write3.
        /// </summary>
        private void ShredFileByGutmannByte(FileInfo fileInfo, CallbackProgress callbackProgress, byte byte2write1, byte byte2write2, byte byte2write3)
        {
            long fileSize = fileInfo.Length;
            // Example: a 20000-byte file gives 20000 % 8192 = 3616 tail bytes and 20000 / 8192 = 2
            // full blocks, 16384 + 3616 = 20000 bytes in all. An empty file gives 0 and 0, so
            // nothing is written.
            int lastByteArrayLenght = (int)(fileSize % fileBlock);
            byte[] fileByteBlock = new byte[fileBlock];
            byte[] lastByteBlock = new byte[lastByteArrayLenght];
            long blocks = (int)(fileSize / fileBlock);
            CacheBytesForGutmann(byte2write1, byte2write2, byte2write3).CopyTo(fileByteBlock, 0);

            int i = 1;
            for (int x = 0; x < lastByteArrayLenght; x++)
            {
                switch (i)
                {
                    case 1:
                        lastByteBlock[x] = byte2write1;
                        i = 2;
                        break;
                    case 2:
                        lastByteBlock[x] = byte2write2;
                        i = 3;
                        break;
                    case 3:
                        lastByteBlock[x] = byte2write3;
                        i = 1;
                        break;
                }
            }
            // Progress is reported before the stream is opened, so a pass that fails to open the
            // file has still made its callback.
            if (callbackProgress != null) callbackProgress(fileInfo.FullName);
            using Stream outputFileStream = File.OpenWrite(fileInfo.FullName);
            // File.OpenWrite opens the existing file at offset 0 without truncating, so these
            // writes replace the old bytes in place. Flush after each block pushes it out of the
            // stream's buffer before the next one.
            for (long i2 = 0; i2 < blocks; i2++)
            {
                outputFileStream.Write(fileByteBlock, 0, fileBlock);
                outputFileStream.Flush();
            }

            // The tail is always written last; when it is empty, a zero-length write leaves the
            // file unchanged.
            outputFileStream.Write(lastByteBlock, 0, lastByteArrayLenght);
            outputFileStream.Close();
            outputFileStream.Dispose();
        }
        /// <summary>
        /// Single-byte writer: full blocks come from the cache, and the tail is filled directly
        /// with byte2write. The file is then rewritten in place the same way as by the cycle
        /// writer.
        /// </summary>
        private void ShredFileByByte(FileInfo fileInfo, CallbackProgress callbackProgress, byte byte2write)
        {
            long fileSize = fileInfo.Length;
            int lastByteArrayLenght = (int)(fileSize % fileBlock);
            byte[] fileByteBlock = new byte[fileBlock];
            byte[] lastByteBlock = new byte[lastByteArrayLenght];
            long blocks = (int)(fileSize / fileBlock);
            
            CacheBytes(byte2write).CopyTo(fileByteBlock,0);


            for (int i = 0; i < lastByteArrayLenght; i++)
            {
                lastByteBlock[i] = byte2write;
            }
            if (callbackProgress != null) callbackProgress(fileInfo.FullName);
            using Stream outputFileStream = File.OpenWrite(fileInfo.FullName);
            for (long i = 0; i < blocks; i++)
            {
                outputFileStream.Write(fileByteBlock, 0, fileBlock);
                outputFileStream.Flush();
            }
            outputFileStream.Write(lastByteBlock, 0, lastByteArrayLenght);
            outputFileStream.Close();
            outputFileStream.Dispose();
        }
        /// <summary>
        /// Random writer: one 8192-byte random block is drawn per pass and written for every full
        /// block, and a separately drawn tail covers the rest. Nothing is cached, so this pass
        /// never reads cachedBytes.
        /// </summary>
        private static void ShredFileByRandomByte(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            long fileSize = fileInfo.Length;
            int lastByteArrayLenght = (int)(fileSize % fileBlock);
            byte[] fileByteBlock = new byte[fileBlock];
            byte[] lastByteBlock = new byte[lastByteArrayLenght];
            long blocks = (int)(fileSize / fileBlock);

            // Each byte costs one RandomNumber.Next call, which fills four bytes from the
            // cryptographic generator under a lock. That is 8192 calls per pass whatever the file
            // size, plus one per tail byte.
            for (int i = 0; i < fileBlock; i++)
            {
                fileByteBlock[i] = RandomByte();
            }
            
            for (int i = 0; i < lastByteArrayLenght; i++)
            {
                lastByteBlock[i] = RandomByte();
            }
            if (callbackProgress != null) callbackProgress(fileInfo.FullName);
            using Stream outputFileStream = File.OpenWrite(fileInfo.FullName);
            for (long i = 0; i < blocks; i++)
            {
                outputFileStream.Write(fileByteBlock, 0, fileBlock);
                outputFileStream.Flush();
            }

            outputFileStream.Write(lastByteBlock, 0, lastByteArrayLenght);
            outputFileStream.Close();
            outputFileStream.Dispose();
        }
        /// <summary>
        /// Three passes in order: 0xFF, 0x00, 0xAA. The loop index only selects a case, so the
        /// switch fixes the sequence.
        /// </summary>
        private void US_Air_Force_5020(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            for (int i = 0; i < 3; i++)
                switch (i)
                {
                    case 0:
                        Simple(fileInfo, callbackProgress);
                        break;
                    case 1:
                        British_HMG_IS5_Base_Line(fileInfo, callbackProgress);
                        break;
                    case 2:
                        ShredFileByByte(fileInfo, callbackProgress, 0xAA);
                        break;
                }
        }
        /// <summary>
        /// Three passes: random, 0x4B, then 0xB4.
        /// </summary>
        private void US_Army_AR380_19(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            for (int i = 0; i < 3; i++)
                switch (i)
                {
                    case 0:
                        ShredFileByRandomByte(fileInfo, callbackProgress);
                        break;
                    case 1:
                        ShredFileByByte(fileInfo, callbackProgress, 0x4B);
                        break;
                    case 2:
                        ShredFileByByte(fileInfo, callbackProgress, 0xB4);
                        break;
                }
        }
        /// <summary>
        /// Three passes: 0xFF, 0x00, then 0x97.
        /// </summary>
        private void US_DOD_5220_22_M(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            for (int i = 0; i < 3; i++)
                switch (i)
                {
                    case 0:
                        Simple(fileInfo, callbackProgress);
                        break;
                    case 1:
                        British_HMG_IS5_Base_Line(fileInfo, callbackProgress);
                        break;
                    case 2:
                        ShredFileByByte(fileInfo, callbackProgress, 0x97);
                        break;
                }
        }
        /// <summary>
        /// Three passes: 0xFF, 0x00, then random.
        /// </summary>
        private void British_HMG_IS5_Enhanced(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            for (int i = 0; i < 3; i++)
                switch (i)
                {
                    case 0:
                        Simple(fileInfo, callbackProgress);
                        break;
                    case 1:
                        British_HMG_IS5_Base_Line(fileInfo, callbackProgress);
                        break;
                    case 2:
                        ShredFileByRandomByte(fileInfo, callbackProgress);
                        break;
                }
        }
        private static byte RandomByte()
        {
            // Next(255) returns the absolute value of a random Int32 modulo 255. The result lies
            // in 0 to 254, so Convert.ToByte cannot overflow.
            return Convert.ToByte(RandomNumber.Next(255));
        }
        /// <summary>
        /// Seven passes: 0xFF and 0x00 alternate for passes 0 to 5, then pass 6 writes 0xAA.
        /// </summary>
        private void German_VSITR(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            for (int i = 0; i < 7; i++)
                switch (i)
                {
                    case 0:
                    case 2:
                    case 4:
                        Simple(fileInfo, callbackProgress);
                        break;
                    case 1:
                    case 3:
                    case 5:
                        British_HMG_IS5_Base_Line(fileInfo, callbackProgress);
                        break;
                    case 6:
                        ShredFileByByte(fileInfo, callbackProgress, 0xAA);
                        break;
                }
        }
        /// <summary>
        /// Same 0xFF/0x00 alternation for passes 0 to 5 as German_VSITR, but the seventh pass is
        /// random.
        /// </summary>
        private void Canadian_RCMP_TSSIT_OPS_II(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            for (int i = 0; i < 7; i++)
                switch (i)
                {
                    case 0:
                    case 2:
                    case 4:
                        Simple(fileInfo, callbackProgress);
                        break;
                    case 1:
                    case 3:
                    case 5:
                        British_HMG_IS5_Base_Line(fileInfo, callbackProgress);
                        break;
                    case 6:
                        ShredFileByRandomByte(fileInfo, callbackProgress);
                        break;
                }
        }
        /// <summary>
        /// Seven passes: 0xD3, 0x2C, random, random, 0x95, 0x6A, random.
        /// </summary>
        private void USDOD_5220_22_M_E_C_E(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            for (int i = 0; i < 7; i++)
                switch (i)
                {
                    case 0:
                        ShredFileByByte(fileInfo, callbackProgress, 0xD3);
                        break;
                    case 1:
                        ShredFileByByte(fileInfo, callbackProgress, 0x2C);
                        break;
                    case 2:
                    case 3:
                    case 6:
                        ShredFileByRandomByte(fileInfo, callbackProgress);
                        break;
                    case 4:
                        ShredFileByByte(fileInfo, callbackProgress, 0x95);
                        break;
                    case 5:
                        ShredFileByByte(fileInfo, callbackProgress, 0x6A);
                        break;
                }
        }
        /// <summary>
        /// Seven passes: 0xFF, 0x00, then five random passes, each with its own freshly drawn
        /// block.
        /// </summary>
        private void Bruce_Schneier(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            for (int i = 0; i < 7; i++)
                switch (i)
                {
                    case 0:
                        Simple(fileInfo, callbackProgress);
                        break;
                    case 1:
                        British_HMG_IS5_Base_Line(fileInfo, callbackProgress);
                        break;
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        ShredFileByRandomByte(fileInfo, callbackProgress);
                        break;
                }

        }
        /// <summary>
        /// Ten passes: random, 0x55, 0xAA, the three rotations of the 0x92/0x49/0x24 cycle, 0x4B,
        /// 0xB4, 0xFF, 0x00.
        /// </summary>
        private void Peter_Gutmann_Lite(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            for (int i = 0; i < 10; i++)
                switch (i)
                {
                    case 0:
                        ShredFileByRandomByte(fileInfo, callbackProgress);
                        break;
                    case 1:
                        ShredFileByByte(fileInfo, callbackProgress, 0x55);
                        break;
                    case 2:
                        ShredFileByByte(fileInfo, callbackProgress, 0xAA);
                        break;
                    case 3:
                        ShredFileByGutmannByte(fileInfo, callbackProgress, 0x92, 0x49, 0x24);
                        break;
                    case 4:
                        ShredFileByGutmannByte(fileInfo, callbackProgress, 0x49, 0x24, 0x92);
                        break;
                    case 5:
                        ShredFileByGutmannByte(fileInfo, callbackProgress, 0x24, 0x92, 0x49);
                        break;
                    case 6:
                        ShredFileByByte(fileInfo, callbackProgress, 0x4B);
                        break;
                    case 7:
                        ShredFileByByte(fileInfo, callbackProgress, 0xB4);
                        break;
                    case 8:
                        Simple(fileInfo, callbackProgress);
                        break;
                    case 9:
                        British_HMG_IS5_Base_Line(fileInfo, callbackProgress);
                        break;
                }

        }
        /// <summary>
        /// Thirty-five passes in a fixed order: the pass index alone decides the pattern, and
        /// gutmanByte carries the state for the single-byte passes 9 to 24.
        /// </summary>
        private void Peter_Gutmann(FileInfo fileInfo, CallbackProgress callbackProgress)
        {
            // Only passes 9 to 24 read gutmanByte. Since 0x55 and 0xAA are multiples of 0x11, a
            // run on a fresh instance leaves 16 single-byte blocks and 6 cycle blocks in
            // cachedBytes, 22 × 8 KB = 176 KB.
            byte gutmanByte = 0;
            // Layout: passes 0 to 3 and 31 to 34 are random, and 4 and 5 write 0x55 and 0xAA.
            // Passes 6 to 8 and 25 to 27 are the 0x92/0x49/0x24 rotations, 9 to 24 the stepped
            // single bytes, and 28 to 30 the 0x6D/0xB6/0xDB rotations.
            for (int i = 0; i < 35; i++)
            {
                switch (i)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        ShredFileByRandomByte(fileInfo, callbackProgress);
                        break;
                    case 4:
                        ShredFileByByte(fileInfo, callbackProgress, 0x55);
                        break;
                    case 5:
                        ShredFileByByte(fileInfo, callbackProgress, 0xAA);
                        break;
                    case 6:
                    case 25:
                        ShredFileByGutmannByte(fileInfo, callbackProgress, 0x92, 0x49, 0x24);
                        break;
                    case 7:
                    case 26:
                        ShredFileByGutmannByte(fileInfo, callbackProgress, 0x49, 0x24, 0x92);
                        break;
                    case 8:
                    case 27:
                        ShredFileByGutmannByte(fileInfo, callbackProgress, 0x24, 0x92, 0x49);
                        break;
                    case 9:
                        // At pass 9 gutmanByte is still 0x00.
                        ShredFileByByte(fileInfo, callbackProgress, gutmanByte);
                        break;
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 23:
                        // Passes 10 to 23 add 0x11 before writing, so they write 0x11, 0x22 and so
                        // on up to 0xEE (14 × 0x11 = 238). The byte never exceeds 0xFF, so the
                        // addition never wraps.
                        gutmanByte += 0x11;
                        ShredFileByByte(fileInfo, callbackProgress, gutmanByte);
                        break;
                    case 24:
                        // Pass 24 writes 0xFF (0xEE + 0x11), and gutmanByte is reset to 0x00
                        // afterwards.
                        gutmanByte += 0x11;
                        ShredFileByByte(fileInfo, callbackProgress, gutmanByte);
                        gutmanByte = 0x00;
                        break;
                    case 28:
                        ShredFileByGutmannByte(fileInfo, callbackProgress, 0x6D, 0xB6, 0xDB);
                        break;
                    case 29:
                        ShredFileByGutmannByte(fileInfo, callbackProgress, 0xB6, 0xDB, 0x6D);
                        break;
                    case 30:
                        ShredFileByGutmannByte(fileInfo, callbackProgress, 0xDB, 0x6D, 0xB6);
                        break;
                    case 31:
                    case 32:
                    case 33:
                    case 34:
                        ShredFileByRandomByte(fileInfo, callbackProgress);
                        break;
                }
            }

        }
        #endregion


        #region IDisposable Members

        /// <summary>
        /// Only drops the cache. Calling any pass method after this throws a
        /// NullReferenceException, because CacheBytes uses cachedBytes.
        /// </summary>
        public void Dispose()
        {
            cachedBytes = null;
        }

        #endregion


        #region Shred Directory
        /*********************************************/
        /*           Shred directory                 */
        /*********************************************/

        /// <summary>
        /// This method delete only empty directories.
        /// </summary>
        public void ShredEmptyDirectory(string DirFullPath, bool recursive, CallbackProgress callbackProgress)
        {
            if (DirFullPath == null)
            {
                throw new ArgumentNullException("DirFullPath");
            }
            DirectoryInfo directoryInfo = new DirectoryInfo(DirFullPath);
            ShredEmptyDirectory(directoryInfo, recursive, callbackProgress);
        }

        /// <summary>
        /// This method delete only empty directories.
        /// </summary>
        public void ShredEmptyDirectory(DirectoryInfo directoryInfo, bool recursive, CallbackProgress callbackProgress)
        {
            if (directoryInfo == null)
            {
                throw new ArgumentNullException("directoryInfo");
            }
            // The branches treat a missing directory differently: the recursive walk returns
            // quietly, while the single-directory delete throws DirectoryNotFoundException.
            if (recursive)
            {
                ShredEmptyRecurssiveDirectory(directoryInfo, callbackProgress);
            }
            else
            {
                ShredEmptyDirectory(directoryInfo);
            }
        }

        /// <summary>
        /// Post-order walk: every subdirectory is removed before its parent, so the parent is empty
        /// by the time its own delete runs. Only subdirectories are checked here. A directory
        /// holding files reaches ShredEmptyDirectory, which throws IOException and stops the walk
        /// with some siblings already removed.
        /// </summary>
        internal static void ShredEmptyRecurssiveDirectory(DirectoryInfo directory2Shred, CallbackProgress callbackProgress)
        {
            if (directory2Shred.Exists)
            {
                if (directory2Shred.GetDirectories().Length == 0)
                {
                    ShredEmptyDirectory(directory2Shred);
                    return;
                }
                DirectoryInfo[] directoriesInDirectory = directory2Shred.GetDirectories();
                // Subdirectories are visited from last to first in the order GetDirectories
                // returned them.
                for (int index = directoriesInDirectory.Length - 1; index >= 0; index --)
                {
                    DirectoryInfo d = directoriesInDirectory[index];
                    ShredEmptyRecurssiveDirectory(d, callbackProgress);
                }
                ShredEmptyDirectory(directory2Shred);
                return;
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// This method delete only empty directories.
        /// </summary>
        internal static void ShredEmptyDirectory(string DirFullPath)
        {
            if (DirFullPath == null)
            {
                throw new ArgumentNullException("DirFullPath");
            }
            DirectoryInfo directoryInfo = new DirectoryInfo(DirFullPath);
            ShredEmptyDirectory(directoryInfo);
        }

        /// <summary>
        /// This method delete only empty directories.
        /// </summary>
        internal static void ShredEmptyDirectory(DirectoryInfo directoryInfo)
        {
            if (directoryInfo == null)
            {
                throw new ArgumentNullException("directoryInfo");
            }
            if (!directoryInfo.Exists)
            {
                throw new DirectoryNotFoundException(string.Format("Directory {0} doesn't exist.", directoryInfo.FullName));
            }
            // Emptiness is checked before anything is moved, so a non-empty directory is left
            // untouched and reported as an IOException.
            if (directoryInfo.GetDirectories().Length > 0 || directoryInfo.GetFiles().Length > 0)
            {
                throw new IOException(string.Format("Directory {0} is not empty.", directoryInfo.FullName));
            }
            // The new name is the parent path, the separator and a new GUID string. The old name
            // leaves the parent in one move, and the delete below acts on the GUID-named
            // directory.
            string newDirNameFullPath = directoryInfo.Parent.FullName + Path.DirectorySeparatorChar + Guid.NewGuid();
            if (!Directory.Exists(newDirNameFullPath))
            {
                directoryInfo.MoveTo(newDirNameFullPath);
            }
            else
            {
                directoryInfo.Delete(true);
            }
            DirectoryInfo dir2delete = new DirectoryInfo(newDirNameFullPath);
            // If the renamed directory is already gone, there is nothing left to delete.
            if (!dir2delete.Exists)
            {
                return;
            }
            // Delete(false) only removes an empty directory, so an entry that appeared after the
            // emptiness check makes it throw IOException.
            try
            {
                dir2delete.Delete(false);
            }
            catch (IOException)
            {
                // Retries with 250 ms pauses, stopping early once the directory no longer exists.
                // retries is incremented after each comparison, so the body runs at most 21 times,
                // about 5.25 s of sleeping.
                for (int retries = 0; dir2delete.Exists && retries++ <= 20; )
                {
                    System.Threading.Thread.Sleep(250);
                    // On the 21st attempt retries is 21, the filter below no longer matches, and
                    // the IOException reaches the caller. Earlier failures are swallowed and
                    // retried.
                    try
                    {
                        dir2delete.Delete(false);
                    }
                    catch (IOException) when (retries <= 20)
                    {
                    }
                }
            }
        }
        /*********************************************/
        /*    Shred content of the whole directory   */
        /*********************************************/

        /// <summary>
        /// Shred/Delete files from directory
        /// </summary>
        public void ShredFilesInDirectory(DirectoryInfo directoryInfo, ShredMethod shredMethod, string[] filePattern, bool recursive, CallbackProgress callbackProgress)
        {
            if (directoryInfo == null)
            {
                throw new ArgumentNullException("directoryInfo");
            }
            if (!directoryInfo.Exists)
            {
                throw new DirectoryNotFoundException(string.Format("Directory {0} doesn't exist.", directoryInfo.FullName));
            }
            // Null and missing directories throw above. Below the entry point, a missing directory
            // is only skipped by ShredFilesRecurssiveDir.
            if (recursive)
            {
                ShredFilesRecurssiveDir(directoryInfo, shredMethod, filePattern, callbackProgress);
            }
            else
            {
                ShredFilesInDirectory(directoryInfo, shredMethod, filePattern, callbackProgress);
            }
        }
        internal void ShredFilesInDirectory(DirectoryInfo directoryInfo, ShredMethod shredMethod, string[] filePattern, CallbackProgress callbackProgress)
        {
            // Each pattern gets its own GetFiles call after the previous pattern's files were
            // deleted. A file matching two patterns, e.g. "*.txt" and "a*", is therefore shredded
            // once. An empty pattern array shreds nothing.
            foreach (string str in filePattern)
            {
                FileInfo[] availableDelFiles = directoryInfo.GetFiles(str);
                foreach (FileInfo file2Delete in availableDelFiles)
                {
                    // Files are shredded one at a time with every pass of shredMethod. An
                    // IOException from one file stops the loop and leaves the remaining matches in
                    // place.
                    ShredFile(file2Delete, shredMethod, callbackProgress);
                }
            }
        }
        /// <summary>
        /// Depth-first: all subdirectories are processed before the files of this directory.
        /// </summary>
        internal void ShredFilesRecurssiveDir(DirectoryInfo directoryInfo, ShredMethod shredMethod, string[] filePattern, CallbackProgress callbackProgress)
        {
            if (!directoryInfo.Exists)
            {
                return;
            }
            DirectoryInfo[] innerDirInfos = directoryInfo.GetDirectories();
            foreach (DirectoryInfo innerDir in innerDirInfos)
            {
                ShredFilesRecurssiveDir(innerDir, shredMethod, filePattern, callbackProgress);
            }

            ShredFilesInDirectory(directoryInfo, shredMethod, filePattern, callbackProgress);


        }

        public void ShredDirectory(DirectoryInfo directoryInfo, ShredMethod shredMethod, CallbackProgress callbackProgress)
        {
            if (directoryInfo == null)
            {
                throw new ArgumentNullException("directoryInfo");
            }
            if (!directoryInfo.Exists)
            {
                throw new DirectoryNotFoundException(string.Format("Directory {0} doesn't exist.", directoryInfo.FullName));
            }
            // "*" matches every file name, so every file in the tree is shredded with shredMethod.
            string[] filePattern = { "*" };
            ShredFilesRecurssiveDir(directoryInfo, shredMethod, filePattern, callbackProgress); 
            // Runs only after all files are gone, so the bottom-up removal finds empty directories
            // and deletes the whole tree, directoryInfo included. A failure in the file phase
            // throws before this line, leaving every directory in place.
            ShredEmptyRecurssiveDirectory(directoryInfo, callbackProgress);
        }
        #endregion
    }
}
