/*
 * Two ways to show messages: a standard message box run through the dispatcher, and a modal window
 * built in code whose buttons carry texts given by the caller and whose result is the button
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Common.MessageDialog
{
    public class MessageBoxWorker
    {
        public static MessageBoxWorker Instance { get; } = new MessageBoxWorker();

        /// <summary>
        /// Shown on the UI thread, whichever thread asks.
        /// </summary>
        public void ShowMessage(string message, string caption)
        {
            // Invoke blocks the calling thread until the user closes the box.
            Application.Current.Dispatcher.Invoke(() => MessageBox.Show(message, caption));
        }
    }

    /// <summary>
    /// A message box whose buttons carry the given texts.
    /// </summary>
    public static class MessageDialogBox
    {
        public static MessageBoxResult Show(string message, string caption, MessageBoxButton buttons, string okText, string yesText, string noText, string cancelText, bool cancelButtonIsDefault)
        {
            // Stays None when the window is closed without a button, for example from its title
            // bar.
            var result = MessageBoxResult.None;
            var window = new Window { Title = caption, SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            var panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };

            void AddButton(string text, MessageBoxResult value, bool isDefault)
            {
                // A null text falls back to the enum name, so a missing cancelText shows "Cancel".
                var button = new Button { Content = text ?? value.ToString(), IsDefault = isDefault, MinWidth = 80, Margin = new Thickness(5) };
                button.Click += (sender, args) =>
                {
                    result = value;
                    window.Close();
                };
                panel.Children.Add(button);
            }

            // Buttons are added in the order OK, Yes, No, Cancel; for YesNoCancel with
            // cancelButtonIsDefault true, Cancel is the default and Yes is not.
            if (buttons == MessageBoxButton.OK || buttons == MessageBoxButton.OKCancel)
            {
                AddButton(okText, MessageBoxResult.OK, !cancelButtonIsDefault);
            }
            if (buttons == MessageBoxButton.YesNo || buttons == MessageBoxButton.YesNoCancel)
            {
                AddButton(yesText, MessageBoxResult.Yes, !cancelButtonIsDefault);
                // No is never made the default button.
                AddButton(noText, MessageBoxResult.No, false);
            }
            if (buttons == MessageBoxButton.OKCancel || buttons == MessageBoxButton.YesNoCancel)
            {
                // For plain OK with cancelButtonIsDefault true, no Cancel is added and OK is not
                // the default, so the window has no default button.
                AddButton(cancelText, MessageBoxResult.Cancel, cancelButtonIsDefault);
            }

            var content = new StackPanel { Margin = new Thickness(10) };
            content.Children.Add(new TextBlock { Text = message, Margin = new Thickness(5, 5, 5, 15), MaxWidth = 400, TextWrapping = TextWrapping.Wrap });
            content.Children.Add(panel);
            window.Content = content;
            // ShowDialog blocks until a click handler closes the window, so result holds the
            // clicked value by the time it is returned.
            window.ShowDialog();
            return result;
        }
    }
}
