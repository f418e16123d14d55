/*
 * Prism events with no payload that ask to share on Facebook or Twitter.
 */
using Prism.Events;

namespace Common.Infrastructure.Events.CommonEvents.ShareImagesEvents
{
    public class ShareFacebookEvent : PubSubEvent { }

    public class ShareTwitterEvent : PubSubEvent { }
}
