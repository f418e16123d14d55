/*
 * Activation window built in code: code and e-mail boxes, a message line and three buttons that
 * pass the trimmed inputs to LicensingModel and show what comes back.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Licensing.Models;
using Common.Localization;

namespace Common.Licensing.Views
{
    /// <summary>
    /// Asks for the activation code and e-mail; or an e-mail alone, to go on with the free version.
    /// </summary>
    public class ActivationView : Window
    {
        public ActivationView()
        {
            Title = "Activation".Translate();
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Both boxes are trimmed before use, so leading and trailing spaces never reach
            // LicensingModel.
            var code = new TextBox { MinWidth = 300, Margin = new Thickness(5) };
            var email = new TextBox { MinWidth = 300, Margin = new Thickness(5) };
            var message = new TextBlock { Margin = new Thickness(5), MaxWidth = 300, TextWrapping = TextWrapping.Wrap };
            // As the default button, Activate is pressed when the user hits Enter.
            var activate = new Button { Content = "Activate".Translate(), IsDefault = true, Margin = new Thickness(5) };
            var freeLaunch = new Button { Content = "Continue with the free version".Translate(), Margin = new Thickness(5) };
            var buy = new Button { Content = "Buy".Translate(), Margin = new Thickness(5) };

            activate.Click += async (sender, args) =>
            {
                // Whatever Login returns replaces the message line, so its result text is what the
                // user reads.
                message.Text = await LicensingModel.Instance.Login(code.Text.Trim(), email.Text.Trim());
            };
            freeLaunch.Click += async (sender, args) =>
            {
                // Only a false result sets a message; after a success the message line is left as
                // it was.
                if (!await LicensingModel.Instance.SetFreeLaunchEmail(email.Text.Trim()))
                {
                    message.Text = "Please enter a valid e-mail".Translate();
                }
            };
            // Buy reads neither input box.
            buy.Click += (sender, args) => LicensingModel.Instance.BuyFromActivation();

            // Controls are stacked top to bottom in the order they are added below.
            var panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new Label { Content = "Activation code".Translate() });
            panel.Children.Add(code);
            panel.Children.Add(new Label { Content = "E-mail".Translate() });
            panel.Children.Add(email);
            panel.Children.Add(message);
            panel.Children.Add(activate);
            panel.Children.Add(freeLaunch);
            panel.Children.Add(buy);
            Content = panel;
        }
    }
}
