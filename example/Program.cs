/*
 * Takes a path and an optional shredding method name from the arguments, then shreds the path as a
 * folder if one exists there and as a file otherwise, printing each path the shredder reports. It
 * exits with 0 on success, 1 when anything throws and 2 when no argument is given.
 */
using System;
using System.IO;
using MideLix.Security;

namespace Example
{
    /// <summary>
    /// Shreds the file or folder named on the command line, printing the path before every pass.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Example <file-or-folder> [ShredMethod]");
                return 2;
            }
            try
            {
                string path = args[0];
                // Enum.Parse matches the name case-sensitively and throws ArgumentException for an
                // unknown one, which the catch below turns into exit code 1; with no second
                // argument Simple is used.
                Shredder.ShredMethod shredMethod = args.Length > 1 ? Enum.Parse<Shredder.ShredMethod>(args[1]) : Shredder.ShredMethod.Simple;
                Shredder.CallbackProgress callbackProgress = pathName => Console.WriteLine(pathName);
                using (Shredder shredder = new Shredder())
                {
                    // Any path that is not an existing folder, a missing one included, goes to
                    // ShredFile, so its error surfaces there.
                    if (Directory.Exists(path))
                    {
                        shredder.ShredDirectory(new DirectoryInfo(path), shredMethod, callbackProgress);
                    }
                    else
                    {
                        shredder.ShredFile(path, shredMethod, callbackProgress);
                    }
                }
                Console.WriteLine("Shredded {0} with {1}.", path, shredMethod);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
