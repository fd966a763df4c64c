/*
 * Connects the shared facts in ShredderCases to this namespace's Shredder and RandomNumber by
 * overriding each abstract hook with a direct call.
 */
using System;
using System.IO;
using RalvoVan.Security;
using RalvoVan.Utilities;

namespace Security.Tests
{
    public class RalvoVanShredderTests : ShredderCases
    {
        protected override void ShredFile(string path, string shredMethod, Action<string> callbackProgress)
        {
            using (Shredder shredder = new Shredder())
            {
                // The string method name becomes this library's enum member, and the Action is
                // wrapped as a CallbackProgress because delegate types do not convert into one
                // another; a null callback passes through as null.
                shredder.ShredFile(path, Enum.Parse<Shredder.ShredMethod>(shredMethod), callbackProgress == null ? null : new Shredder.CallbackProgress(callbackProgress));
            }
        }

        protected override void ShredFilesInDirectory(string path, string[] filePattern, bool recursive)
        {
            new Shredder().ShredFilesInDirectory(new DirectoryInfo(path), Shredder.ShredMethod.Simple, filePattern, recursive, null);
        }

        protected override void ShredDirectory(string path)
        {
            new Shredder().ShredDirectory(new DirectoryInfo(path), Shredder.ShredMethod.Simple, null);
        }

        protected override void ShredEmptyDirectory(string path, bool recursive)
        {
            new Shredder().ShredEmptyDirectory(path, recursive, null);
        }

        protected override int Next(int max)
        {
            return RandomNumber.Next(max);
        }
    }
}
