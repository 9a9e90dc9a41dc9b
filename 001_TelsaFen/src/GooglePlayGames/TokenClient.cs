/*
 * Token access for a signed-in player: synchronous access token and email, a callback-based email
 * lookup with a status code, ID tokens for a server client ID, and a rationale text.
 */
namespace GooglePlayGames
{
    using System;

    internal interface TokenClient
    {
        string GetAccessToken();
        void GetEmail(Action<GooglePlayGames.BasicApi.CommonStatusCodes, string> callback);
        string GetEmail();
        void GetIdToken(string serverClientId, Action<string> idTokenCallback);
        void SetRationale(string rationale);
    }
}
