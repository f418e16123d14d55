/*
 * Prism events with no payload that signal a changed progress status or tip.
 */
using Prism.Events;

namespace Common.Infrastructure.Events.CommonEvents.ProgressOperationEvents
{
    public class ProgressStatusChanged : PubSubEvent { }

    public class TipChanged : PubSubEvent { }
}
