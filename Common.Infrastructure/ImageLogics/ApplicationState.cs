/*
 * Process-wide singleton holding the current view mode and product version; they start as
 * SingleMode and Air, and any code may change them.
 */
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.ImageLogics
{
    public class ApplicationState
    {
        public static ApplicationState Instance { get; } = new ApplicationState();

        public ApplicationModesEnum CurrentMode { get; set; } = ApplicationModesEnum.SingleMode;

        public ApplicationVersionEnum CurrentVersion { get; set; } = ApplicationVersionEnum.Air;
    }
}
