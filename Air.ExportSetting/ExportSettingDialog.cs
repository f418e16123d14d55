/*
 * A modal export dialog, built entirely in code, asks for a folder (it starts at the user's
 * Pictures folder), a format, a quality and a longest side. The static ShowDialog opens it over
 * the main window. Only when Export sets DialogResult to true are the controls read into
 * ExportParameters. Those go to Exporter.Instance.Export with the chosen selection and the
 * licence's free-version flag. Closing the dialog any other way returns without exporting.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Core.Enums;
using Common.ImageExport;
using Common.ImageExport.DataModels;
using Common.Infrastructure.Enums;
using Common.Licensing.Models;
using Common.Localization;

namespace Air.ExportSetting
{
    /// <summary>
    /// Asks where and how to export, then exports; the free version's exports carry the
    /// watermark.
    /// </summary>
    public class ExportSettingDialog : Window
    {
        private readonly TextBox _folder = new TextBox { MinWidth = 300, Text = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) };
        /// <summary>
        /// The leading null item means "keep each picture's own format"; SelectedIndex 1 starts the
        /// choice on JPEG, not on that null entry.
        /// </summary>
        private readonly ComboBox _format = new ComboBox { ItemsSource = new ExportFileTypeEnum?[] { null, ExportFileTypeEnum.JPEG, ExportFileTypeEnum.PNG, ExportFileTypeEnum.TIFF }, SelectedIndex = 1 };
        /// <summary>
        /// Snapping to ticks of 1 keeps Value a whole number, so the int cast in ShowDialog drops
        /// nothing.
        /// </summary>
        private readonly Slider _quality = new Slider { Minimum = 1, Maximum = 100, Value = 95, IsSnapToTickEnabled = true, TickFrequency = 1, AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft };
        private readonly TextBox _longSide = new TextBox();

        private ExportSettingDialog()
        {
            Title = "Export".Translate();
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // CenterOwner places the dialog over this owner, the application's main window.
            Owner = Application.Current.MainWindow;

            var browse = new Button { Content = "Browse...".Translate() };
            browse.Click += (sender, args) =>
            {
                // The picker opens at the typed folder and writes back only on OK, so cancelling
                // leaves the text as it was.
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = _folder.Text })
                {
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        _folder.Text = dialog.SelectedPath;
                    }
                }
            };
            var export = new Button { Content = "Export".Translate(), IsDefault = true, Margin = new Thickness(0, 10, 0, 0) };
            // Setting DialogResult on a modal window closes it and makes ShowDialog return true.
            export.Click += (sender, args) => DialogResult = true;

            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new Label { Content = "Folder".Translate() });
            panel.Children.Add(_folder);
            panel.Children.Add(browse);
            panel.Children.Add(new Label { Content = "Format (empty: the original's)".Translate() });
            panel.Children.Add(_format);
            panel.Children.Add(new Label { Content = "Quality".Translate() });
            panel.Children.Add(_quality);
            panel.Children.Add(new Label { Content = "Longest side in pixels (empty: original size)".Translate() });
            panel.Children.Add(_longSide);
            panel.Children.Add(export);
            Content = panel;
        }

        public static async void ShowDialog(ImageSelectionEnum selection)
        {
            var dialog = new ExportSettingDialog();
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            // A failed parse leaves longSide at 0, which ExportParameters reads as original size;
            // for example, an empty box or "abc" gives 0, and ResizeHelper also keeps the original
            // for a negative entry.
            int.TryParse(dialog._longSide.Text, out int longSide);
            var parameters = new ExportParameters
            {
                Folder = dialog._folder.Text,
                FileType = (ExportFileTypeEnum?)dialog._format.SelectedItem,
                Quality = (int)dialog._quality.Value,
                LongSide = longSide
            };
            // The dialog is already closed here, so the export runs while the main window stays
            // usable.
            await Exporter.Instance.Export(selection, LicensingModel.Instance.IsFreeVersion(), parameters);
        }
    }
}
