/*
 * Holds the xUnit facts that both shredder test classes run, each class supplying its library
 * through the five abstract hooks. Facts build files of one filler byte with NewFile, shred them
 * through a hook, then check which files and folders remain. Shred turns the progress callback
 * into one file snapshot per pass, which lets facts count passes and inspect the exact bytes a
 * given pass wrote. The last fact checks the random source's range, bounds and repeat rate under
 * four threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The cases both versions share; each version's class passes them on to its own Shredder and
    /// RandomNumber. Every test works in a fresh temp folder.
    /// </summary>
    public abstract class ShredderCases : IDisposable
    {
        /// <summary>
        /// xUnit constructs a new instance for every fact, so this initializer creates a new
        /// uniquely named temp folder each time, and Dispose removes it when the fact ends.
        /// </summary>
        private readonly string root = Directory.CreateTempSubdirectory("shred").FullName;

        /// <summary>
        /// The method travels as its enum member name so one set of cases serves both libraries,
        /// whose enums are distinct types; null is passed when a fact does not watch progress.
        /// </summary>
        protected abstract void ShredFile(string path, string shredMethod, Action<string> callbackProgress);
        protected abstract void ShredFilesInDirectory(string path, string[] filePattern, bool recursive);
        protected abstract void ShredDirectory(string path);
        protected abstract void ShredEmptyDirectory(string path, bool recursive);
        protected abstract int Next(int max);

        public void Dispose()
        {
            // Recursive, so files a failing fact left behind do not block the cleanup.
            Directory.Delete(root, true);
        }

        private string NewFile(string name, int length)
        {
            string path = Path.Combine(root, name);
            // Creating the parent first lets names such as sub/d.txt place files in subfolders;
            // for a top-level name the parent is root, which already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Every byte starts as the same filler, which differs from the 0xFF and 0x00 passes
            // checked later, so a pass that skipped part of the file would show.
            File.WriteAllBytes(path, Enumerable.Repeat((byte)0x5A, length).ToArray());
            return path;
        }

        /// <summary>
        /// Shreds the file and returns what it held at each callback, that is before each pass.
        /// </summary>
        private List<byte[]> Shred(string path, string shredMethod)
        {
            List<byte[]> contents = new List<byte[]>();
            ShredFile(path, shredMethod, pathName =>
            {
                // Reading the file at each callback captures what the previous pass left, so index
                // k holds pass k's output and index 0 the original filler.
                Assert.Equal(path, pathName);
                contents.Add(File.ReadAllBytes(pathName));
            });
            return contents;
        }

        [Fact]
        public void ShredFile_WritesEachPassOverTheWholeFileThenDeletesIt()
        {
            string path = NewFile("secret.bin", 20000);

            List<byte[]> contents = Shred(path, "US_DOD_5220_22_M");

            // Three callbacks mean three passes; the third pass's output is never read because the
            // file is already deleted by then.
            Assert.Equal(3, contents.Count);
            Assert.All(contents[1], b => Assert.Equal(0xFF, b));
            Assert.All(contents[2], b => Assert.Equal(0x00, b));
            // The length check shows the passes overwrite in place, neither truncating nor growing
            // the file.
            Assert.Equal(20000, contents[2].Length);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void ShredFile_ThreeBytePassRestartsItsCycleAtEachBlockAndAtTheTail()
        {
            string path = NewFile("secret.bin", 20000);
            byte[] cycle = { 0x92, 0x49, 0x24 };

            // Peter_Gutmann_Lite writes 92 49 24 in its fourth pass, so the fifth callback sees it.
            byte[] written = Shred(path, "Peter_Gutmann_Lite")[4];

            Assert.Equal(20000, written.Length);
            for (int i = 0; i < written.Length; i++)
            {
                // The expected byte restarts at every 8192-byte block: 20000 bytes are two full
                // blocks plus a 3616-byte tail, and i = 8193 gives 8193 % 8192 = 1, selecting
                // 0x49, although 8193 % 3 = 0 alone would give 0x92.
                Assert.Equal(cycle[i % 8192 % 3], written[i]);
            }

            // Peter_Gutmann's passes 26 to 28 write the three rotations of 92 49 24 once more.
            List<byte[]> gutmann = Shred(NewFile("gutmann.bin", 3), "Peter_Gutmann");
            Assert.Equal(new byte[] { 0x92, 0x49, 0x24 }, gutmann[26]);
            Assert.Equal(new byte[] { 0x49, 0x24, 0x92 }, gutmann[27]);
            Assert.Equal(new byte[] { 0x24, 0x92, 0x49 }, gutmann[28]);
        }

        [Fact]
        public void ShredFile_EachMethodRunsItsNumberOfPasses()
        {
            // passes[i] pairs with shredMethods[i], and the snapshot count, one per pass, must
            // match it.
            int[] passes = { 1, 1, 1, 3, 3, 3, 3, 7, 7, 7, 7, 10, 35 };
            string[] shredMethods = { "Simple", "British_HMG_IS5_Base_Line", "Russian_GOST_P50739", "US_Air_Force_5020", "British_HMG_IS5_Enhanced", "US_DOD_5220_22_M", "US_Army_AR380_19", "German_VSITR", "Canadian_RCMP_TSSIT_OPS_II", "USDOD_5220_22_M_E_C_E", "Bruce_Schneier", "Peter_Gutmann_Lite", "Peter_Gutmann" };

            for (int i = 0; i < shredMethods.Length; i++)
            {
                string path = NewFile(shredMethods[i], 100);
                Assert.Equal(passes[i], Shred(path, shredMethods[i]).Count);
                Assert.False(File.Exists(path));
            }
        }

        [Fact]
        public void ShredFile_FailsOnAMissingFileAndShredsAReadOnlyOne()
        {
            // A missing path must throw FileNotFoundException rather than be skipped.
            Assert.Throws<FileNotFoundException>(() => ShredFile(Path.Combine(root, "missing.bin"), "Simple", null));

            string path = NewFile("readonly.bin", 100);
            // The read-only attribute must not stop the overwrite: snapshot 1 still has to show
            // the 0xFF pass, and the file must be gone afterwards.
            File.SetAttributes(path, FileAttributes.ReadOnly);

            List<byte[]> contents = Shred(path, "US_DOD_5220_22_M");

            Assert.All(contents[1], b => Assert.Equal(0xFF, b));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void ShredFilesInDirectory_ShredsOnlyMatchingFilesAndReachesSubfoldersWhenRecursive()
        {
            string txt = NewFile("a.txt", 10), log = NewFile("b.log", 10), kept = NewFile("c.tmp", 10);
            string innerTxt = NewFile("sub/d.txt", 10), innerLog = NewFile("sub/e.log", 10);
            string[] filePattern = { "*.txt", "*.log" };

            // Without recursion only a.txt and b.log match; c.tmp fits neither pattern and the sub
            // files are out of reach.
            ShredFilesInDirectory(root, filePattern, false);

            Assert.False(File.Exists(txt) || File.Exists(log));
            Assert.True(File.Exists(kept) && File.Exists(innerTxt) && File.Exists(innerLog));

            ShredFilesInDirectory(root, filePattern, true);

            Assert.False(File.Exists(innerTxt) || File.Exists(innerLog));
            // Shredding by pattern removes files only, so the emptied sub folder remains.
            Assert.True(File.Exists(kept) && Directory.Exists(Path.Combine(root, "sub")));
        }

        [Fact]
        public void ShredDirectory_RemovesTheWholeTree()
        {
            string tree = Path.Combine(root, "tree");
            // The tree mixes a file longer than one 8192-byte block, a zero-length file and an
            // empty folder, so ShredDirectory has to handle each kind.
            NewFile("tree/x.bin", 10);
            NewFile("tree/a/y.bin", 9000);
            NewFile("tree/a/b/z.bin", 0);
            Directory.CreateDirectory(Path.Combine(tree, "empty"));

            ShredDirectory(tree);

            Assert.False(Directory.Exists(tree));
            Assert.Empty(Directory.GetFileSystemEntries(root));
        }

        [Fact]
        public void ShredEmptyDirectory_RemovesEmptyFoldersOnly()
        {
            string tree = Path.Combine(root, "tree");
            Directory.CreateDirectory(Path.Combine(tree, "a", "b"));
            Directory.CreateDirectory(Path.Combine(tree, "c"));

            // Recursive removal clears b, a and c and then tree itself, which is why root ends up
            // empty.
            ShredEmptyDirectory(tree, true);

            Assert.Empty(Directory.GetFileSystemEntries(root));

            string file = NewFile("full/a/file.bin", 10);
            // A file two levels down makes the folder non-empty, so the call must throw
            // IOException and leave that file in place.
            Assert.Throws<IOException>(() => ShredEmptyDirectory(Path.Combine(root, "full"), true));
            Assert.True(File.Exists(file));
            // A missing folder throws DirectoryNotFoundException even without recursion.
            Assert.Throws<DirectoryNotFoundException>(() => ShredEmptyDirectory(Path.Combine(root, "missing"), false));
        }

        [Fact]
        public void Next_DrawsEveryValueFromZeroBelowMax()
        {
            HashSet<int> values = new HashSet<int>();
            for (int i = 0; i < 1000; i++)
            {
                // A thousand draws from three values should cover all three; the sorted set must
                // be exactly 0, 1, 2, so max itself is never returned.
                values.Add(Next(3));
            }

            Assert.Equal(new[] { 0, 1, 2 }, values.OrderBy(v => v));
            // A max of zero leaves no value to draw, so the call must throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => Next(0));

            // Four threads draw 20000 values together, ten times over. Fair draws repeat a value
            // about once in all; callers that read each other's bytes repeat them by the hundred.
            int repeats = 0;
            for (int round = 0; round < 10; round++)
            {
                int[] drawn = new int[20000];
                // The barrier releases all four threads together, so their draws overlap in time.
                using (Barrier start = new Barrier(4))
                {
                    Thread[] threads = Enumerable.Range(0, 4).Select(t => new Thread(() =>
                    {
                        start.SignalAndWait();
                        // Thread t fills slots t, t+4, t+8 and so on, so no two threads write the
                        // same slot.
                        for (int i = t; i < drawn.Length; i += 4)
                        {
                            drawn[i] = Next(int.MaxValue);
                        }
                    })).ToArray();
                    Array.ForEach(threads, thread => thread.Start());
                    Array.ForEach(threads, thread => thread.Join());
                }
                // Repeats are draws minus distinct values; 20000 draws below int.MaxValue should
                // collide about 20000²/(2·2³¹) ≈ 0.09 times per round, under one over ten rounds,
                // leaving wide room below the limit of ten.
                repeats += drawn.Length - drawn.Distinct().Count();
            }
            Assert.True(repeats < 10);
        }
    }
}
