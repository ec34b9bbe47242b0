/*
 * Splits a list into consecutive sublists of chunkSize items by integer-dividing each index, so 5
 * items in chunks of 2 give sizes 2, 2 and 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaVo
{

    public static class ListExtensions
    {
        public static List<List<T>> ChunkBy<T>(this List<T> source, int chunkSize)
        {
            return source
                .Select((x, i) => new { Index = i, Value = x })
                .GroupBy(x => x.Index / chunkSize)
                .Select(x => x.Select(v => v.Value).ToList())
                .ToList();
        }
    }

}
