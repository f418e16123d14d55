/*
 * An expander that lists the user's style files, reread on each expand so files added since show
 * up. Opening and closing publish StyleContainerOpen and StyleContainerClose. Picking a style
 * publishes StyleApply with its StyleViewModel. "No style" clears the list, stores null as the
 * selected image's style in StyleHelper and publishes StyleCancel, and "Get new style" publishes
 * GetNewStyleOpen.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Air.UI.Controls.StyleSelector.ViewModels;
using Air.UI.Helpers;
using Common.ImageLogic.ImageLogics.ImageContainer;
using Common.Infrastructure.Constants;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.CommonEvents.StyleSelectorEvents;
using Common.Localization;
using Prism.Events;

namespace Air.UI.Controls.StyleSelector.Views
{
    /// <summary>
    /// Opens on the styles in the user's collection; choosing one applies it, "No style" takes the selected
    /// image's style off.
    /// </summary>
    public class StyleSelectorControl : Expander
    {
        private readonly IEventAggregator _eventAggregator = EventContainer.EventInstance.EventAggregator;
        private readonly ListBox _styles = new ListBox { DisplayMemberPath = nameof(StyleViewModel.OriginalName), MaxHeight = 300 };

        public StyleSelectorControl()
        {
            Header = "Styles".Translate();
            var noStyle = new Button { Content = "No style".Translate() };
            var getNewStyle = new Button { Content = "Get new style".Translate() };
            var panel = new StackPanel();
            panel.Children.Add(_styles);
            panel.Children.Add(noStyle);
            panel.Children.Add(getNewStyle);
            Content = panel;

            Expanded += (sender, args) =>
            {
                // Every file in the folder becomes an entry whatever its extension, shown by its
                // name without the extension.
                _styles.ItemsSource = Directory.EnumerateFiles(PathConstants.UserStyles).Select(path => new StyleViewModel(path)).ToList();
                _eventAggregator.GetEvent<StyleContainerOpen>().Publish();
            };
            Collapsed += (sender, args) => _eventAggregator.GetEvent<StyleContainerClose>().Publish();
            _styles.SelectionChanged += (sender, args) =>
            {
                // Clearing the selection also raises SelectionChanged with no selected item; the
                // type test lets that pass without publishing StyleApply.
                if (_styles.SelectedItem is StyleViewModel style)
                {
                    _eventAggregator.GetEvent<StyleApply>().Publish(style);
                }
            };
            noStyle.Click += (sender, args) =>
            {
                // The selection is cleared first so that choosing the same style again later
                // raises SelectionChanged once more.
                _styles.SelectedItem = null;
                StyleHelper.SaveSelectedStyleByImage(AllImages.InstanceGet.GetSelectedFullImage(), null);
                _eventAggregator.GetEvent<StyleCancel>().Publish(null);
            };
            getNewStyle.Click += (sender, args) => _eventAggregator.GetEvent<GetNewStyleOpen>().Publish();
        }
    }
}
