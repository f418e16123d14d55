// Stand-in for the image engine (a renderer that can't be had here): it decodes and encodes with
// WPF's codecs and hands pictures back unprocessed at the asked size.
using System.Windows.Media.Imaging;
using MiplWrapper;
using Size = System.Drawing.Size;

namespace Common.Core.MiplModels
{
    /// <summary>
    /// Takes the engine's layers, effects, presets and styles and leaves the picture as it is.
    /// </summary>
    public class ProcessorWrapper
    {
        private MiplImage _image;
        private BitmapSource _result;

        public void AddImageLayer(MiplImage image, uint layerId)
        {
            _image = image;
        }

        public void AddAdjustmentLayer(uint layerId)
        {
        }

        public void AddEffect(MiplImage image, uint layerId, uint effectId, string effectName, object parameters = null)
        {
        }

        public void SetParameterValue(uint layerId, uint effectId, string name, float value)
        {
        }

        public void UsePreset(string presetPath, MiplImage image, uint layerId, bool useColorTemperature)
        {
        }

        public void UseStyle(string stylePath, MiplImage image, uint layerId, bool useColorTemperature)
        {
        }

        public void SetLayerOpacity(uint layerId, float opacity)
        {
        }

        public void StartProcessing(Size imageSize, Size processingSize)
        {
            _result = _image.Scale(processingSize);
        }

        public BitmapSource GetResultImage()
        {
            return _result;
        }

        public BitmapSource GetResultImage(Size size)
        {
            return new MiplImage(_result).Scale(size);
        }
    }
}
