using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Air.UI.Helpers;
using Common.ImageLoader.Enums;
using Common.ImageLogic.DataModels;
using Common.ImageLogic.ImageLogics.ImageContainer;
using Common.Infrastructure;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.ImagesListEvents;

namespace Common.ImageLoader.Models
{
    /// <summary>
    /// Adds pictures to the session: each one's preview is loaded, and the first one added is
    /// selected.
    /// </summary>
    internal class ImportModel
    {
        private readonly Loader _loader = new Loader();

        /// <summary>
        /// Returns the paths that could not be loaded, files of other types among them; a file
        /// already in the session is added again only on a reimport.
        /// </summary>
        internal async Task<List<string>> ImportImages(IEnumerable<string> files, LoadEventEnum loadEvent, bool isReimport)
        {
            var notLoaded = new List<string>();
            FullImage firstAdded = null;

            foreach (string path in files.Select(Path.GetFullPath))
            {
                if (!isReimport && AllImages.InstanceGet.GetAllFullImages().Any(image => image.OriginalUri.LocalPath == path))
                {
                    continue;
                }

                FullImage preview = ImageFileTypes.IsSupported(Path.GetExtension(path)) ? await _loader.GetPreviewImage(path) : null;
                if (preview == null)
                {
                    notLoaded.Add(path);
                    continue;
                }

                preview.ImageInfo = new ImageInfo { FileName = Path.GetFileName(path) };
                preview.IsSample = loadEvent == LoadEventEnum.Sample;
                preview.ProcessAmount = StateHelper.GetProcessAmountForImage(preview.OriginalUri.OriginalString);
                AllImages.InstanceSet.AddImage(preview);
                EventContainer.EventInstance.EventAggregator.GetEvent<ImageAddFinished>().Publish(preview);
                firstAdded = firstAdded ?? preview;
            }

            if (firstAdded != null)
            {
                AllImages.InstanceSet.SelectImage(firstAdded);
            }

            return notLoaded;
        }

        /// <summary>
        /// Empty for none; else the files' names, then the loader's text.
        /// </summary>
        internal string GenerateErrorForNotLoadedFiles(IEnumerable<string> paths)
        {
            string error = _loader.GenerateErrorForNotLoadedFiles(paths);
            return error.Length == 0 ? error : string.Join(Environment.NewLine, paths.Select(Path.GetFileName)) + Environment.NewLine + error;
        }
    }
}
