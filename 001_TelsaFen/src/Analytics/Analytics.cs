namespace Analytics
{
    public enum UserGender
    {
        None, Male, Female
    }

    /// <summary>
    /// Values rise from None (0) to All (3), so ordering comparisons depend on this declaration
    /// order.
    /// </summary>
    public enum LogLevel
    {
        None,
        CriticalOnly,
        Debug,
        All
    }

    /// <summary>
    /// Failed is 0 and is therefore the value of an unset status, not Recorded.
    /// </summary>
    public enum EventRecordStatus
    {
        // Log request creation Failed
        Failed,
        // Log request successfully created
        Recorded,
        // User defined number of unique parameters for single event exceed(AnalyticsProvider.MaxUniqueCount)
        UniqueCountExceeded,
        // User defined number of parameters for single event exceed(AnalyticsProvider.MaxEventParamsCount)
        ParamsCountExceeded,
        // Number of log request that are still being processed exceed(AnalyticsProvider.LogMaxCount))
        LogCountExceeded,
        // Logging delayed becouse device has an error and starts logging only after device restart
        LoggingDelayed
    }
}
