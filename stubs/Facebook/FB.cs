// Stand-in for the Facebook SDK (Facebook.Unity): FB initialises on the next frame and is not logged in; nothing
// reaches the network, so a login, a Graph API call or an app request fails with a network error on the next frame.
// Only a test's own call (the Test* hooks) logs a user in, makes a login succeed, or gives Graph answers (friends,
// requests, scores...) and app request results. Reset on Engine.Resetting.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        bool Cancelled { get; }
    }

    /// <summary>
    /// Empty in this stub, while the SDK's login result also exposes the AccessToken that the login
    /// granted.
    /// </summary>
    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        Texture2D Texture { get; }
    }

    public interface IAppRequestResult : IResult
    {
    }

    public class AccessToken
    {
        public AccessToken(string userId)
        {
            UserId = userId;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; }
    }

    internal class Result : ILoginResult, IGraphResult, IAppRequestResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public bool Cancelled { get; set; }
        public Texture2D Texture { get; set; }

        internal static Result Failed(string error) =>
            new Result { Error = error, ResultDictionary = new Dictionary<string, object> { { "error", error } } };

        internal static Result FromJson(string rawResult)
        {
            var result = new Result();
            using (JsonDocument document = JsonDocument.Parse(rawResult))
                result.ResultDictionary = Convert(document.RootElement) as IDictionary<string, object> ?? new Dictionary<string, object>();
            return result;
        }

        static object Convert(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject()) dictionary[property.Name] = Convert(property.Value);
                    return dictionary;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray()) list.Add(Convert(item));
                    return list;
                case JsonValueKind.String: return element.GetString();
                case JsonValueKind.Number: return element.TryGetInt64(out long l) ? (object)l : element.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }

    public class AppRequestRecord
    {
        public string message, data, title;
        public List<string> to;
    }

    public static class FB
    {
        const string NetworkError = "Network error: unable to connect to graph.facebook.com";
        const string NotLoggedInError = "An active access token must be used to query information about the current user.";

        static string loginUserId;
        static bool appRequestsSucceed;
        static int requestCounter;
        static readonly Dictionary<string, string> graphResponses = new Dictionary<string, string>();

        public static readonly List<AppRequestRecord> TestSentAppRequests = new List<AppRequestRecord>();
        public static readonly List<string> TestApiCalls = new List<string>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        static FB()
        {
            Engine.Resetting += () =>
            {
                IsInitialized = false;
                AccessToken.CurrentAccessToken = null;
                loginUserId = null;
                appRequestsSucceed = false;
                requestCounter = 0;
                graphResponses.Clear();
                TestSentAppRequests.Clear();
                TestApiCalls.Clear();
            };
        }

        // Test hooks.
        public static void TestSetLoggedIn(string userId) =>
            AccessToken.CurrentAccessToken = userId == null ? null : new AccessToken(userId);

        public static void TestSetLoginUser(string userId) => loginUserId = userId;

        public static void TestSetGraphResponse(string query, string rawJson) => graphResponses[Normalize(query)] = rawJson;

        public static void TestSetAppRequestsSucceed(bool succeed) => appRequestsSucceed = succeed;

        static string Normalize(string query) => (query ?? "").Trim().TrimStart('/');

        public static void Init(InitDelegate onInitComplete = null)
        {
            Debug.Log("FB: init");
            NextFrameDispatcher.NextFrame(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        /// <summary>
        /// permissions is ignored and no login dialog appears. When FB.Init was never called, the
        /// SDK throws at this call, while this stub answers with a failed result on the next frame.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string userId = loginUserId;
            Debug.Log("FB: login" + (userId == null ? " -> " + NetworkError : " -> " + userId + " (test)"));
            NextFrameDispatcher.NextFrame(() =>
            {
                if (!IsInitialized || userId == null)
                {
                    callback?.Invoke(Result.Failed(IsInitialized ? NetworkError : "FB.Init() has not been called"));
                    return;
                }
                TestSetLoggedIn(userId);
                callback?.Invoke(Result.FromJson("{\"user_id\":" + JsonSerializer.Serialize(userId) + "}"));
            });
        }

        public static void LogOut()
        {
            Debug.Log("FB: logout");
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Neither method nor formData changes the answer: the same canned response comes back for
        /// GET, POST and DELETE, and formData is dropped, whereas the SDK sends both with the
        /// request.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            TestApiCalls.Add(method + " " + query);
            bool loggedIn = IsLoggedIn;
            string raw = loggedIn && graphResponses.TryGetValue(Normalize(query), out string r) ? r
                : loggedIn && graphResponses.TryGetValue(Normalize(query).Split('?')[0], out r) ? r : null;
            Debug.Log("FB: API " + method + " " + query + (raw == null ? " -> error" : ""));
            NextFrameDispatcher.NextFrame(() => callback?.Invoke(raw != null ? Result.FromJson(raw) : Result.Failed(loggedIn ? NetworkError : NotLoggedInError)));
        }

        /// <summary>
        /// filters, excludeIds and maxRecipients are ignored and no dialog is shown, unlike the
        /// SDK, which passes them to a request dialog where the player picks recipients.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            var request = new AppRequestRecord { message = message, to = new List<string>(to ?? new string[0]), data = data, title = title };
            bool succeeds = IsLoggedIn && appRequestsSucceed;
            Debug.Log("FB: app request to " + string.Join(",", request.to) + (succeeds ? " (test)" : " -> error"));
            NextFrameDispatcher.NextFrame(() =>
            {
                if (!succeeds)
                {
                    callback?.Invoke(Result.Failed(IsLoggedIn ? NetworkError : NotLoggedInError));
                    return;
                }
                TestSentAppRequests.Add(request);
                string id = "test-request-" + (++requestCounter);
                callback?.Invoke(Result.FromJson("{\"request\":\"" + id + "\",\"to\":" + JsonSerializer.Serialize(request.to) + "}"));
            });
        }
    }
}
