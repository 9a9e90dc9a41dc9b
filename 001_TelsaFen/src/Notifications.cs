/// <summary>
/// Holds the notification profile name used as the default.
/// </summary>
public static class Notifications
{
    public const string DefaultProfile = "mf_meldavel_notify_1";
}
