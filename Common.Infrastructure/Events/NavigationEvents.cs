/*
 * Prism events for navigation and windows: a module to open, a reason for closing the main window,
 * visibility and enabled flags, and a WPF size.
 */
using Common.Infrastructure.Enums;
using Prism.Events;

namespace Common.Infrastructure.Events.CommonEvents.NavigationEvents
{
    public class NavigateToModule : PubSubEvent<NavigateModuleNamesEnum> { }

    public class CloseMainWindow : PubSubEvent<CloseWindowEnum> { }

    public class HideSecondaryWindow : PubSubEvent { }

    public class ControlVisibilitydChanged : PubSubEvent<bool> { }

    public class ControlEnabledChanged : PubSubEvent<bool> { }

    public class ImageSizeChanged : PubSubEvent<System.Windows.Size> { }
}
