namespace Common.Infrastructure.Enums
{
    public enum NavigateModuleNamesEnum
    {
        StartView
    }

    public enum CloseWindowEnum
    {
        PreProcessing,
        ConfirmExit,
        StartOver
    }

    public enum ImageSelectionEnum
    {
        Selected
    }

    public enum ApplicationModesEnum
    {
        SingleMode,
        BeforeAfter,
        CompareMode
    }

    /// <summary>
    /// How the hardware id of a licence was made: from the machine name alone, or with the
    /// processor and board ids.
    /// </summary>
    public enum HwIdGenerationMethodEnum
    {
        MachineName,
        Hardware
    }

    /// <summary>
    /// The running program; its lower-cased name is the app name of its licence.
    /// </summary>
    public enum ApplicationVersionEnum
    {
        Air
    }
}
