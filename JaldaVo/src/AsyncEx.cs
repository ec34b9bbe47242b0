/*
 * Runs an asynchronous action over every element of a sequence, letting at most a given number run
 * at once, and completes when all of them have finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceModel;

namespace JaldaVo
{
    public static class AsyncEx
    {
        public static async Task ParallelForEachAsync<T>(this IEnumerable<T> source,
            Func<T, CancellationToken, Task> asyncAction, int maxDegreeOfParallelism , CancellationToken cancellationToken)
        {
            var throttler = new SemaphoreSlim(maxDegreeOfParallelism);

            await Task.WhenAll(source.Select(async item =>
            {
                // Select starts every item's task at once, and each one waits here for a free
                // slot, so with a limit of 3 and 10 items, 7 of them wait. Cancelling while an
                // item is waiting throws OperationCanceledException, which surfaces through
                // Task.WhenAll.
                await throttler.WaitAsync(cancellationToken);
                if (cancellationToken.IsCancellationRequested)
                    return;
                try
                {
                    await asyncAction(item, cancellationToken).ConfigureAwait(false);
                }
                finally
                {
                    throttler.Release();
                }
            }));
        }
    }
}
