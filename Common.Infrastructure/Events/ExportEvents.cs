/*
 * Prism events marking an export's start and end, and asking to show or hide the export dialog.
 */
using Common.Infrastructure.Enums;
using Prism.Events;

namespace Common.Infrastructure.Events.CommonEvents.ExportEvents
{
    public class ExportStarted : PubSubEvent { }

    public class ExportFinished : PubSubEvent { }

    public class ShowExportDialogEvent : PubSubEvent<ImageSelectionEnum> { }

    public class HideExportDialogEvent : PubSubEvent<bool> { }
}
