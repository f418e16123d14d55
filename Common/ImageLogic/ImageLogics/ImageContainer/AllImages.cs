/*
 * Keeps the session's images and the selected one in a single shared object, reached through a
 * read interface and a write interface. The list is locked on itself and handed out as copies, so
 * no caller enumerates it while another thread changes it. The selection field is read and written
 * outside that lock, except in ClearSession. Clearing and selecting publish their events through
 * the shared EventContainer aggregator after the state has changed.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.ImagesListEvents;
using Common.Infrastructure.Events.CommonEvents.NavigationEvents;
using Common.Infrastructure.Interfaces;

namespace Common.ImageLogic.ImageLogics.ImageContainer
{
    public interface IGetAllImages
    {
        IFullImage GetSelectedFullImage();

        IEnumerable<IFullImage> GetAllFullImages();

        int GetImagesCount();
    }

    public interface ISetAllImages
    {
        void ClearSession();

        /// <summary>
        /// Adds the image, in place of one with the same path.
        /// </summary>
        void AddImage(IFullImage image);

        void SelectImage(IFullImage image);
    }

    /// <summary>
    /// The session's images and the selected one; a change of selection publishes
    /// SelectedImageChangedEvent.
    /// </summary>
    public class AllImages : IGetAllImages, ISetAllImages
    {
        /// <summary>
        /// Both static accessors return this one object, so whatever is set through InstanceSet is
        /// what InstanceGet reads.
        /// </summary>
        private static readonly AllImages Instance = new AllImages();

        private readonly List<IFullImage> _images = new List<IFullImage>();
        private IFullImage _selected;

        public static IGetAllImages InstanceGet => Instance;

        public static ISetAllImages InstanceSet => Instance;

        public IFullImage GetSelectedFullImage()
        {
            return _selected;
        }

        public IEnumerable<IFullImage> GetAllFullImages()
        {
            lock (_images)
            {
                // A copy is returned, so the caller enumerates it without the lock, and later adds
                // or clears don't change it.
                return _images.ToList();
            }
        }

        public int GetImagesCount()
        {
            lock (_images)
            {
                return _images.Count;
            }
        }

        /// <summary>
        /// Empties the list; the viewer is sent back to its start and told of each removed image.
        /// </summary>
        public void ClearSession()
        {
            List<IFullImage> removed;
            lock (_images)
            {
                removed = _images.ToList();
                _images.Clear();
                _selected = null;
            }
            // Events are published after the lock is released, so subscribers run without it held.
            EventContainer.EventInstance.EventAggregator.GetEvent<NavigateToModule>().Publish(NavigateModuleNamesEnum.StartView);
            // ImageRemove is published once for each removed image, after the navigation. On an
            // empty list only the navigation is sent.
            removed.ForEach(EventContainer.EventInstance.EventAggregator.GetEvent<ImageRemove>().Publish);
        }

        public void AddImage(IFullImage image)
        {
            lock (_images)
            {
                // Uri's == compares the URIs themselves, not the references. Adding a second image
                // for the same file leaves one entry, moved to the end of the list.
                _images.RemoveAll(item => item.OriginalUri == image.OriginalUri);
                _images.Add(image);
            }
        }

        public void SelectImage(IFullImage image)
        {
            // The image is not looked up in the list. The event goes out even when the selection
            // is unchanged, and null is stored and published too.
            _selected = image;
            EventContainer.EventInstance.EventAggregator.GetEvent<SelectedImageChangedEvent>().Publish(image);
        }
    }
}
