/*
 * Keeps a concurrent map from each image's original URI string to its chosen StyleViewModel.
 * Storing null is allowed and reads back as no style, just like an image that was never stored.
 * PresetHelper builds the path of the preset file in a Presets folder next to the executable.
 */
using System.Collections.Concurrent;
using System.IO;
using Air.UI.Controls.StyleSelector.ViewModels;
using Common.ImageLogic.ImageLogics.ImageContainer;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Interfaces;

namespace Air.UI.Helpers
{
    /// <summary>
    /// The style chosen for each image, by its path.
    /// </summary>
    public static class StyleHelper
    {
        private static readonly ConcurrentDictionary<string, StyleViewModel> Styles = new ConcurrentDictionary<string, StyleViewModel>();

        /// <summary>
        /// The style of the selected image.
        /// </summary>
        public static StyleViewModel SelectedStyle => GetSelectedStyleByImage(AllImages.InstanceGet.GetSelectedFullImage());

        public static StyleViewModel GetSelectedStyleByImage(IFullImage image)
        {
            // A null image gives null without a lookup, and so does a path with no entry.
            return image != null && Styles.TryGetValue(image.OriginalUri.OriginalString, out StyleViewModel style) ? style : null;
        }

        public static void SaveSelectedStyleByImage(IFullImage image, StyleViewModel style)
        {
            // A null image is ignored, so calls made while nothing is selected store nothing.
            if (image != null)
            {
                Styles[image.OriginalUri.OriginalString] = style;
            }
        }

        public static void ApplySelectedStyleToAllImages()
        {
            // The style is read once before the loop, so every image, the selected one included,
            // gets the same style; if it is null, every image's style is cleared.
            StyleViewModel style = SelectedStyle;
            foreach (IFullImage image in AllImages.InstanceGet.GetAllFullImages())
            {
                SaveSelectedStyleByImage(image, style);
            }
        }
    }

    public static class PresetHelper
    {
        /// <summary>
        /// The engine's own preset, which it ships beside the program.
        /// </summary>
        public static PresetInfo GetCurrentPresetInfo()
        {
            return new PresetInfo { Path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Presets", "Default.preset") };
        }
    }
}
