// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, ILoginResult, IGraphResult, HttpMethod): an SDK with no Facebook app.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public enum HttpMethod { GET, POST, DELETE }

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    /// <summary>Initialised and not logged in: a login ends with an error, unless a test has signed a profile in.</summary>
    public static class FB
    {
        /// <summary>What a login attempt answers while no profile is signed in.</summary>
        private const string NoAppError = "Facebook login is not available: no Facebook app is configured";

        private static Dictionary<string, object> signedInProfile;

        public static bool IsInitialized { get { return true; } }

        public static bool IsLoggedIn { get { return signedInProfile != null; } }

        /// <summary>For a test: the profile that a login signs in and that "/me" answers with (null: signed out again).</summary>
        public static void SetSignedInProfile(Dictionary<string, object> profile)
        {
            signedInProfile = profile;
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (callback != null)
            {
                callback(new Result(IsLoggedIn ? null : NoAppError, null));
            }
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            if (callback == null)
            {
                return;
            }
            if (!IsLoggedIn)
            {
                callback(new Result("An active access token must be used to query information about the current user.", null));
                return;
            }
            callback(new Result(null, new Dictionary<string, object>(signedInProfile)));
        }

        private sealed class Result : ILoginResult, IGraphResult
        {
            public Result(string error, IDictionary<string, object> resultDictionary)
            {
                Error = error;
                ResultDictionary = resultDictionary;
            }

            public string Error { get; private set; }

            public IDictionary<string, object> ResultDictionary { get; private set; }
        }
    }
}
