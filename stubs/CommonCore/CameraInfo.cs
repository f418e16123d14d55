// Part of the image engine's stand-in; the camera label is real logic.
using System;

namespace Common.Core.DataModels
{
    public static class CameraInfo
    {
        /// <summary>
        /// The camera's label from its EXIF make and model: the model alone where it already names
        /// the maker ("Canon" and "Canon EOS 5D" give "Canon EOS 5D"), else both.
        /// </summary>
        public static string GetCameraInfo(string make, string model)
        {
            make = make?.Trim() ?? string.Empty;
            model = model?.Trim() ?? string.Empty;
            string maker = make.Split(' ')[0];
            if (model.Length == 0 || maker.Length == 0 || model.StartsWith(maker, StringComparison.OrdinalIgnoreCase))
            {
                return model.Length == 0 ? make : model;
            }
            return $"{make} {model}";
        }
    }
}
