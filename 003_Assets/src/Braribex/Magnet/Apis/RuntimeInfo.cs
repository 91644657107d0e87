/*
 * Plain description of an installed runtime: its id, name, install directory, launch file, whether
 * it is an engine, and its registered scheme.
 */
using System.IO;

namespace Braribex.Magnet.Apis
{
    public class RuntimeInfo
    {
        public string Id { get; set; }
        public DirectoryInfo InstallDir { get; set; }
        public bool IsEngine { get; set; }
        public FileInfo LaunchPath { get; set; }
        public string Name { get; set; }
        public string RegisteredScheme { get; set; }
    }
}
