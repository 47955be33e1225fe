// Stand-in for the Facebook SDK for Unity (FB, FBResult, Facebook.MiniJSON): a local sign-in whose
// account comes from the environment variables FB_USER_ID, FB_USER_NAME and FB_USER_EMAIL. Setting
// FB_CANCEL_DIALOGS makes the feed and request dialogs cancel. Every answer arrives on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Facebook;

public delegate void FacebookDelegate(FBResult result);
public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB
{
    static string userName, userEmail;
    static readonly List<string> granted = new List<string>();
    static int counter;

    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; } = "";
    public static string AccessToken { get; private set; } = "";
    public static DateTime AccessTokenExpiresAt { get; private set; }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse = null)
    {
        // Only onInitComplete is used, one frame later; this stub never calls onHideUnity and
        // ignores authResponse, while the real SDK can call onHideUnity when one of its dialogs
        // hides or shows the game.
        UnityEngine.EngineHost.NextFrame(() => onInitComplete());
    }

    // Signs in the account the settings name and grants the asked scopes plus public_profile;
    // with no FB_USER_ID the person cancels.
    public static void Login(string scope, FacebookDelegate callback)
    {
        string id = Environment.GetEnvironmentVariable("FB_USER_ID");
        string name = Environment.GetEnvironmentVariable("FB_USER_NAME");
        string email = Environment.GetEnvironmentVariable("FB_USER_EMAIL");
        UnityEngine.EngineHost.NextFrame(() =>
        {
            if (string.IsNullOrEmpty(id))
            {
                callback?.Invoke(new FBResult(new JsonObject { ["cancelled"] = true }.ToJsonString()));
                return;
            }
            if (!IsLoggedIn || UserId != id)
            {
                granted.Clear();
                AccessToken = Guid.NewGuid().ToString("N");
            }
            IsLoggedIn = true;
            UserId = id;
            userName = name;
            userEmail = email;
            AccessTokenExpiresAt = DateTime.UtcNow.AddDays(60);
            foreach (string s in ("public_profile," + scope).Split(','))
                if (s.Trim() != "" && !granted.Contains(s.Trim())) granted.Add(s.Trim());
            callback?.Invoke(new FBResult(new JsonObject { ["user_id"] = UserId, ["access_token"] = AccessToken }.ToJsonString()));
        });
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        UserId = "";
        AccessToken = "";
        AccessTokenExpiresAt = default;
        userName = userEmail = null;
        granted.Clear();
    }

    /// <summary>For tests: signs out and forgets all state.</summary>
    public static void ResetForTests()
    {
        Logout();
        counter = 0;
    }

    // Answers "me?fields=a,b" with the asked fields among name, email and permissions; id always.
    public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
    {
        // The method and formData are ignored and every query is answered as a read of the
        // signed-in user, whereas the real SDK sends the request to the Graph API.
        if (!IsLoggedIn) { Fail(callback); return; }
        var answer = new JsonObject { ["id"] = UserId };
        int at = query.IndexOf("fields=");
        string fields = at < 0 ? "" : query.Substring(at + 7).Split('&')[0];
        foreach (string f in fields.Split(','))
        {
            if (f == "name" && !string.IsNullOrEmpty(userName)) answer["name"] = userName;
            if (f == "email" && !string.IsNullOrEmpty(userEmail)) answer["email"] = userEmail;
            if (f == "permissions")
                answer["permissions"] = new JsonObject
                {
                    ["data"] = new JsonArray(granted.Select(p => (JsonNode)new JsonObject { ["permission"] = p, ["status"] = "granted" }).ToArray())
                };
        }
        Answer(callback, answer);
    }

    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription,
        string picture, string mediaSource, string actionName, string actionLink, string reference,
        Dictionary<string, string[]> properties, FacebookDelegate callback)
    {
        // The link, picture and action arguments are ignored and nothing is posted; unlike the
        // real dialog, only a post id made of the user id, an underscore and a counter comes back.
        if (!IsLoggedIn) { Fail(callback); return; }
        if (DialogsCancel()) { Answer(callback, new JsonObject { ["cancelled"] = true }); return; }
        Answer(callback, new JsonObject { ["id"] = UserId + "_" + (++counter) });
    }

    public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds,
        int? maxRecipients, string data, string title, FacebookDelegate callback)
    {
        if (!IsLoggedIn) { Fail(callback); return; }
        if (DialogsCancel()) { Answer(callback, new JsonObject { ["cancelled"] = true }); return; }
        var recipients = new JsonArray((to ?? new string[0]).Select(t => (JsonNode)t).ToArray());
        Answer(callback, new JsonObject { ["request"] = (++counter).ToString(), ["to"] = recipients });
    }

    static bool DialogsCancel() => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FB_CANCEL_DIALOGS"));

    static void Answer(FacebookDelegate callback, JsonObject answer)
    {
        string text = answer.ToJsonString();
        UnityEngine.EngineHost.NextFrame(() => callback?.Invoke(new FBResult(text)));
    }

    static void Fail(FacebookDelegate callback)
    {
        const string error = "The user is not signed in to Facebook.";
        string text = new JsonObject { ["error"] = new JsonObject { ["message"] = error } }.ToJsonString();
        UnityEngine.EngineHost.NextFrame(() => callback?.Invoke(new FBResult(text, error)));
    }
}

namespace Facebook
{
    public enum HttpMethod { GET, POST, DELETE }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        // Gives Dictionary<string,object>, List<object>, string, long, double, bool or null;
        // null for null or malformed text, as MiniJSON does.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select(ToObject).ToList();
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    if (e.TryGetInt64(out long l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
