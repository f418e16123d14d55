using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Air.UI.Controls
{
    /// <summary>
    /// The main window: it keeps the working area of the screen it stands on, readable from any
    /// thread.
    /// </summary>
    public class CustomWindow : Window
    {
        public CustomWindow()
        {
            Loaded += (sender, args) => UpdateScreenSettings();
            LocationChanged += (sender, args) => UpdateScreenSettings();
        }

        public ScreenSettings CurrentScreenSettings { get; } = new ScreenSettings();

        private void UpdateScreenSettings()
        {
            var screen = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle);
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            var area = screen.WorkingArea;
            CurrentScreenSettings.ScaledWorkingArea = new Rect(area.X / dpi.DpiScaleX, area.Y / dpi.DpiScaleY, area.Width / dpi.DpiScaleX, area.Height / dpi.DpiScaleY);
        }
    }

    public class ScreenSettings
    {
        /// <summary>
        /// The working area in device-independent units.
        /// </summary>
        public Rect ScaledWorkingArea { get; set; } = SystemParameters.WorkArea;
    }
}
