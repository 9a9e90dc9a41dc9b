/// <summary>
/// Achievement identifier strings, one constant per achievement, so callers refer to each
/// achievement by a named field instead of repeating literal strings.
/// </summary>
public static class MFGooglePlayServicesIds
{
    public const string achievement_social_player = "ACHIEVEMENT_ID_SOCIAL_PLAYER";
    public const string achievement_viral_photographer = "ACHIEVEMENT_ID_VIRAL_PHOTOGRAPHER";
    public const string achievement_amateur_photographer = "ACHIEVEMENT_ID_AMATEUR_PHOTOGRAPHER";
    public const string achievement_the_collector = "ACHIEVEMENT_ID_THE_COLLECTOR";
    public const string achievement_treasure_hunter = "ACHIEVEMENT_ID_TREASURE_HUNTER";
}
