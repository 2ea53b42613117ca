using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace XwaInstallerManager
{
    public static class FolderHelpers
    {
        public static bool IsDirectoryEmpty(string path)
        {
            return !Directory.EnumerateFileSystemEntries(path).Any();
        }

        /// <summary>
        /// Copies the whole tree of source into destination. It runs off the UI thread, so each
        /// file is reported through the dispatcher.
        /// </summary>
        public static void CopyFolderDialog(string source, string destination, Action<string> progress, Action<Action> dispatcher)
        {
            source = Path.GetFullPath(source).TrimEnd(Path.DirectorySeparatorChar);
            destination = Path.GetFullPath(destination).TrimEnd(Path.DirectorySeparatorChar);
            Directory.CreateDirectory(destination);
            foreach (var directory in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(destination + directory.Substring(source.Length));
            }
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var relativePath = file.Substring(source.Length + 1);
                dispatcher(() => progress($"Copying {relativePath}..."));
                File.Copy(file, Path.Combine(destination, relativePath));
            }
        }

        /// <summary>
        /// Zip tools mark a folder entry by a trailing separator.
        /// </summary>
        public static bool IsDirectory(this ZipArchiveEntry entry)
        {
            return entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\");
        }
    }
}
