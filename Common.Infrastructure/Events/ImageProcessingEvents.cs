/*
 * Prism event that carries one IFullImage to its subscribers.
 */
using Common.Infrastructure.Interfaces;
using Prism.Events;

namespace Common.Infrastructure.Events.CommonEvents.ImageProcessingEvents
{
    public class ImageProcessFinish : PubSubEvent<IFullImage> { }
}
