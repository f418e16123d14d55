namespace Common.Licensing
{
    public enum AnalyticsEventsEnum
    {
        Startup,
        Hardware
    }

    /// <summary>
    /// The statistics host's answer; a "result" number in it is one of these.
    /// </summary>
    public enum SerialValidationResultEnum
    {
        SuccessfullyValidated,
        ResultUndefined,
        ConnectionToServerFailed,
        ConnectionToDBFailed
    }
}
