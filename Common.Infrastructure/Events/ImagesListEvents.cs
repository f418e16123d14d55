/*
 * Prism events that each carry one IFullImage: a selection change, a finished add and a removal.
 */
using Common.Infrastructure.Interfaces;
using Prism.Events;

namespace Common.Infrastructure.Events.CommonEvents.ImagesListEvents
{
    public class SelectedImageChangedEvent : PubSubEvent<IFullImage> { }

    public class ImageAddFinished : PubSubEvent<IFullImage> { }

    public class ImageRemove : PubSubEvent<IFullImage> { }
}
