/*
 * Prism event carrying a bool for the automatic lens correction setting.
 */
using Prism.Events;

namespace Common.Infrastructure.Events.CommonEvents.SettingsEvents
{
    public class AutoLensCorrectionChanged : PubSubEvent<bool>
    {
    }
}
