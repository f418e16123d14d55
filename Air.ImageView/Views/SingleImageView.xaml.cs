/*
 * Code-behind that creates a SingleImageViewModel with the second-view flag and sets it as
 * DataContext. It deactivates the slider each time the view model reports a loaded image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Air.ImageView.ViewModels;
using Air.UI.Controls;
using Air.UI.Controls.StyleSelector.Views;

namespace Air.ImageView.Views
{
    public partial class SingleImageView
    {
        private SingleImageViewModel _viewModel;

        public SingleImageView(bool isSecondView = false)
        {
            InitializeComponent();
            LoadDataContext(isSecondView);
        }

        private void LoadDataContext(bool isSecondView = false)
        {
            _viewModel = new SingleImageViewModel(isSecondView);
            _viewModel.ImageLoaded += OnImageLoaded;
            DataContext = _viewModel;
        }

        private void OnImageLoaded()
        {
            // slider may be null; Invoke runs DeactivateSlider on the slider's own dispatcher.
            slider?.Dispatcher.Invoke(() => slider.DeactivateSlider());
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks mouse-down handled so routed handlers further up skip it.
            e.Handled = true;
        }
    }
}
