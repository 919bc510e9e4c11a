using System.IO;

namespace CalsaTo.Integrations.Common.IO
{
    public static class PathExtensions
    {
        /// <summary>
        /// True when a file or a directory exists at the path.
        /// </summary>
        public static bool PathExists(this string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }
    }
}
