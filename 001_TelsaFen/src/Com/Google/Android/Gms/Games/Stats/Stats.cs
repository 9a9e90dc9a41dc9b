namespace Com.Google.Android.Gms.Games.Stats
{
	// https://developer.android.com/reference/com/google/android/gms/games/stats/Stats.html
	public interface Stats
	{
		/// <summary>
		/// Loads a player's most recent stats.
		/// </summary>
		/// <returns>Pending result object</returns>
		/// <param name="arg_GoogleApiClient_1">API client.</param>
		/// <param name="arg_bool_2">If set to <c>true</c> forces a data refresh.</param>
		Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats (Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
	}
}
