/*
 * Contracts for reporting exports, errors and user actions to analytics; most of them take the
 * host plug-in name as the source.
 */
namespace Common.Tracking.Interfaces
{
    public interface IDownloadTracker
    {
        void ImagesExported(int count, string ext, string size, float processValue, string destination, int actionNumber, string pluginName);
    }

    public interface IErrorTracker
    {
        void SmallImageError(string caption, string pluginName);
    }

    public interface IActionTracker
    {
        void SampleImage();

        void PurchaseOpen(string pluginName);

        void WebViewLaunchSucces(string pluginName);
    }
}
