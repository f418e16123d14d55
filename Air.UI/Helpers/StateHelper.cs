/*
 * Keeps a process amount for each image, keyed by path string, and returns 0.65 for any path never
 * stored. It also answers two small questions for the UI: whether an extension is raw, and whether
 * more than one image is loaded.
 */
using System.Collections.Concurrent;
using Common.ImageLogic.ImageLogics.ImageContainer;
using Common.Infrastructure;

namespace Air.UI.Helpers
{
    public static class StateHelper
    {
        /// <summary>
        /// The amount of an image that none was chosen for.
        /// </summary>
        private const double DefaultProcessAmount = 0.65;

        private static readonly ConcurrentDictionary<string, double> ProcessAmounts = new ConcurrentDictionary<string, double>();

        public static bool IsRaw(string extension)
        {
            return ImageFileTypes.IsRaw(extension);
        }

        public static double GetProcessAmountForImage(string path)
        {
            return ProcessAmounts.TryGetValue(path, out double amount) ? amount : DefaultProcessAmount;
        }

        public static void AddProcessAmountForImage(string path, double amount)
        {
            // The indexer overwrites, so storing a second amount for the same path replaces the
            // first.
            ProcessAmounts[path] = amount;
        }

        public static void ClearProcessAmountCache()
        {
            ProcessAmounts.Clear();
        }

        public static bool CanAplyToAll()
        {
            return AllImages.InstanceGet.GetImagesCount() > 1;
        }
    }
}
