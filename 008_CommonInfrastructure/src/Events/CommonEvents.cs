using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Prism.Events;

namespace Common.Infrastructure.Events.CommonEvents.ProgressOperationEvents
{
    public class ProgressStatusChanged : PubSubEvent { }

    public class TipChanged : PubSubEvent { }
}

namespace Common.Infrastructure.Events.CommonEvents.StyleSelectorEvents
{
    public class StylesCopyed : PubSubEvent { }

    public class StyleContainerOpen : PubSubEvent { }

    public class StyleContainerClose : PubSubEvent { }

    public class GetNewStyleOpen : PubSubEvent { }

    public class StyleApply : PubSubEvent<object> { }

    public class StyleCancel : PubSubEvent<object> { }
}

namespace Common.Infrastructure.Events.CommonEvents.NavigationEvents
{
    public class NavigateToModule : PubSubEvent<NavigateModuleNamesEnum> { }

    public class CloseMainWindow : PubSubEvent<CloseWindowEnum> { }

    public class HideSecondaryWindow : PubSubEvent { }

    public class ControlVisibilitydChanged : PubSubEvent<bool> { }

    public class ControlEnabledChanged : PubSubEvent<bool> { }

    public class ImageSizeChanged : PubSubEvent<System.Windows.Size> { }
}

namespace Common.Infrastructure.Events.CommonEvents.ExportEvents
{
    public class ExportStarted : PubSubEvent { }

    public class ExportFinished : PubSubEvent { }

    public class ShowExportDialogEvent : PubSubEvent<ImageSelectionEnum> { }

    public class HideExportDialogEvent : PubSubEvent<bool> { }
}

namespace Common.Infrastructure.Events.CommonEvents.ImagesListEvents
{
    public class SelectedImageChangedEvent : PubSubEvent<IFullImage> { }

    public class ImageAddFinished : PubSubEvent<IFullImage> { }

    public class ImageRemove : PubSubEvent<IFullImage> { }
}

namespace Common.Infrastructure.Events.CommonEvents.ImageProcessingEvents
{
    public class ImageProcessFinish : PubSubEvent<IFullImage> { }
}

namespace Common.Infrastructure.Events.CommonEvents.ShareImagesEvents
{
    public class ShareFacebookEvent : PubSubEvent { }

    public class ShareTwitterEvent : PubSubEvent { }
}
