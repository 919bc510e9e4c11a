using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Common.IO
{
    public static class IOUtils
    {
        /// <summary>
        /// Copies source into destination buffer by buffer, reporting each buffer's size. When a buffer takes longer
        /// than maxBufferTransmissionTimeMs, onBufferTimeout is called (e.g. aborting the request, which ends the read
        /// with an error).
        /// </summary>
        public static async Task CopyStreamAsync(Stream source, Stream destination, Action<long> transferredHandler,
            CancellationToken cancellationToken, int bufferSize, int maxBufferTransmissionTimeMs, Action onBufferTimeout)
        {
            var buffer = new byte[bufferSize];
            while (true)
            {
                int count;
                using (var bufferTimeout = new CancellationTokenSource(maxBufferTransmissionTimeMs))
                using (bufferTimeout.Token.Register(() => onBufferTimeout?.Invoke()))
                {
                    count = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false);
                    if (count == 0)
                    {
                        return;
                    }

                    await destination.WriteAsync(buffer, 0, count, cancellationToken).ConfigureAwait(false);
                }

                transferredHandler?.Invoke(count);
            }
        }

        /// <summary>
        /// Returns path when no file or folder has it, otherwise the first free "name (n).ext" for n = 1..maxIndex.
        /// indexFormat formats the index suffix (default " ({0})").
        /// </summary>
        public static string GetIndexedAvailableFilePath(string path, string indexFormat = null, int maxIndex = int.MaxValue)
        {
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                return path;
            }

            var folder = Path.GetDirectoryName(path) ?? string.Empty;
            var name = Path.GetFileNameWithoutExtension(path);
            var extension = Path.GetExtension(path);
            for (var index = 1; index <= maxIndex; index++)
            {
                var candidate = Path.Combine(folder, name + string.Format(indexFormat ?? " ({0})", index) + extension);
                if (!File.Exists(candidate) && !Directory.Exists(candidate))
                {
                    return candidate;
                }
            }

            throw new IOException($"No free path found for {path}");
        }

        public static string ReplaceInvalidCharsInFileName(string fileName)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            return new string(fileName.Select(c => invalidChars.Contains(c) ? '_' : c).ToArray());
        }
    }
}
