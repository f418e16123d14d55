/*
 * Prism events for style selection: notices with no payload for copying, opening and closing, plus
 * apply and cancel events that carry an untyped object.
 */
using Prism.Events;

namespace Common.Infrastructure.Events.CommonEvents.StyleSelectorEvents
{
    public class StylesCopyed : PubSubEvent { }

    public class StyleContainerOpen : PubSubEvent { }

    public class StyleContainerClose : PubSubEvent { }

    public class GetNewStyleOpen : PubSubEvent { }

    public class StyleApply : PubSubEvent<object> { }

    public class StyleCancel : PubSubEvent<object> { }
}
