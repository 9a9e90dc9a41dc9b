namespace Com.Google.Android.Gms.Games.Stats
{
	// https://developer.android.com/reference/com/google/android/gms/games/stats/Stats.LoadPlayerStatsResult.html
	public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
	{
		/// <summary>
		/// Gets <see cref="PlayerStats" /> instance containing player's most recent stats.
		/// Will be null if the status is not SUCCESS or SUCCESS_CACHE, or if the app stats
		/// template isn't configured to use Player Stats.
		/// </summary>
		/// <returns>Player stats</returns>
		PlayerStats getPlayerStats ();
	}
}
