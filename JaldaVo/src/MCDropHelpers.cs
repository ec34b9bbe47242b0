using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaVo
{
    /// <summary>
    /// Runs actions with at most a given number at once (one shared limit per number).
    /// </summary>
    public class LimitedTaskFactory
    {
        private static readonly ConcurrentDictionary<int, TaskScheduler> s_schedulers = new ConcurrentDictionary<int, TaskScheduler>();
        private readonly TaskFactory _factory;

        private LimitedTaskFactory(TaskFactory factory)
        {
            _factory = factory;
        }

        public static LimitedTaskFactory Factory(CancellationToken token, int maxConcurrency, TaskCreationOptions options)
        {
            var scheduler = s_schedulers.GetOrAdd(maxConcurrency, n => new ConcurrentExclusiveSchedulerPair(TaskScheduler.Default, n).ConcurrentScheduler);
            return new LimitedTaskFactory(new TaskFactory(token, options, TaskContinuationOptions.None, scheduler));
        }

        public Task Run(Action action)
        {
            return _factory.StartNew(action);
        }
    }

    /// <summary>
    /// Set while a drag that began inside the application is under way, so its drop on the
    /// media-center panel is passed on instead of being taken as a file drop.
    /// </summary>
    public static class MouseUtilities
    {
        public static bool IsInvalidMove { get; set; }
    }

    /// <summary>
    /// The raw (DNG) viewer's runtime, set when a raw viewer is loaded into the process; while it
    /// is null, previews are made only by the render pass.
    /// </summary>
    public static class RawViewer
    {
        public static object AvaloniaRuntime { get; set; }
    }
}
