// Stand-in for the Facebook SDK for Unity (Facebook.Unity): one local test account signs in, and the Graph API answers with its profile; answers come on a later frame, as the SDK's do.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod
    {
        GET
    }

    public class AccessToken
    {
        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
    }

    public interface ILoginResult
    {
        AccessToken AccessToken { get; }
        string Error { get; }
    }

    public interface IGraphResult
    {
        string RawResult { get; }
    }

    internal class Result : ILoginResult, IGraphResult
    {
        public AccessToken AccessToken { get; set; }
        public string Error { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        public const string TestUserId = "local-test-user";
        public const string TestUserName = "Local Test User";

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init()
        {
            IsInitialized = true;
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = true;
            UnityEngine.EngineLoop.Post(() => callback(new Result { AccessToken = new AccessToken { UserId = TestUserId, TokenString = "local-test-token" } }));
        }

        /// <summary>
        /// "/{id}/picture" answers with the picture's url; any other path with the profile.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
        {
            var raw = query.EndsWith("/picture")
                ? "{\"data\":{\"url\":\"http://localhost/" + TestUserId + ".jpg\"}}"
                : "{\"id\":\"" + TestUserId + "\",\"name\":\"" + TestUserName + "\",\"email\":\"" + TestUserId + "@localhost\"}";
            UnityEngine.EngineLoop.Post(() => callback(new Result { RawResult = raw }));
        }

        public static void LogOut()
        {
            IsLoggedIn = false;
        }
    }
}
