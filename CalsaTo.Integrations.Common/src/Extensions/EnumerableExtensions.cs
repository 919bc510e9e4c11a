/*
 * Batches a sequence lazily, in order, into lists of a fixed size.
 */
using System.Collections.Generic;

namespace CalsaTo.Integrations.Common.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Splits the items, in order, into lists of at most chunkSize items.
        /// </summary>
        public static IEnumerable<List<T>> SplitToChunks<T>(this IEnumerable<T> items, int chunkSize)
        {
            // Reserves room for a full chunk; a negative chunkSize makes this throw once
            // enumeration starts, not at the call.
            var chunk = new List<T>(chunkSize);
            foreach (var item in items)
            {
                chunk.Add(item);
                if (chunk.Count == chunkSize)
                {
                    yield return chunk;
                    // A new list is needed because the caller now holds the one just yielded;
                    // reusing it would change chunks already handed out.
                    chunk = new List<T>(chunkSize);
                }
            }

            // Yields the last, shorter chunk: for example, 7 items with size 3 give 3, 3 and 1,
            // and an empty input yields nothing.
            if (chunk.Count > 0)
            {
                yield return chunk;
            }
        }
    }
}
