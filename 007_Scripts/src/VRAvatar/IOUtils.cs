/*
 * Static helpers for path joining, file-name extraction and recursive directory copying.
 */
using System.IO;
using System.Linq;

namespace VRAvatar
{
    public static class IOUtils
    {
        public static string CombinePaths(params string[] tokens)
        {
            // Folds Path.Combine left to right, so ("a","b","c") becomes
            // Combine(Combine("a","b"),"c"). With no tokens, Aggregate throws
            // InvalidOperationException.
            return tokens.Aggregate(Path.Combine);
        }

        public static string GetFileName(string filePath)
        {
            // Splits on both slash kinds and returns the last piece, which is empty when the path
            // ends in a separator.
            var splitTokens = filePath.Split('\\', '/');
            return splitTokens[splitTokens.Length - 1];
        }

        public static void CleanDirectory(string dir)
        {
            if (Directory.Exists(dir))
            {
                // Deletes recursively and then recreates, so dir ends up existing and empty.
                Directory.Delete(dir, true);
            }

            Directory.CreateDirectory(dir);
        }

        public static void CopyDirectory(string fromDir, string toDir)
        {
            // Wipes the destination first; each recursive call does the same for its own
            // subdirectory.
            CleanDirectory(toDir);

            var dir = new DirectoryInfo(fromDir);
            //复制当前目录中的所有文件
            foreach (var file in dir.GetFiles())
            {
                file.CopyTo(Path.Combine(toDir, file.Name), true);
            }
            //复制子目录
            foreach (var fileDir in dir.GetDirectories())
            {
                CopyDirectory(fileDir.FullName, Path.Combine(toDir, fileDir.Name));
            }
        }

        public static void CopyFile(string filePath, string toDirPath)
        {
            var fileName = Path.GetFileName(filePath);
            // File.Copy without the overwrite flag throws if the target file already exists.
            File.Copy(filePath, Path.Combine(toDirPath, fileName));
        }

        public static void CreateDirectoryIfNotExist(string dir)
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }
    }
}
