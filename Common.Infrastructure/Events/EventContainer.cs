using Prism.Events;

namespace Common.Infrastructure.Events
{
    /// <summary>
    /// Holds the program's one event aggregator; made first on the UI thread, so UIThread
    /// subscribers are called there.
    /// </summary>
    public class EventContainer
    {
        private static EventContainer _instance;
        private static readonly object SyncRoot = new object();

        public static EventContainer EventInstance
        {
            get
            {
                lock (SyncRoot)
                {
                    return _instance ?? (_instance = new EventContainer());
                }
            }
        }

        public IEventAggregator EventAggregator { get; } = new EventAggregator();
    }
}
