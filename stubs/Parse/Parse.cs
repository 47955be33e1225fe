// Stand-in for the Parse SDK for Unity (ParseUser, ParseQuery, ParseFacebookUtils) together with its
// backend: saved users are kept in memory, and every call completes on the thread pool.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseUser
    {
        // The "server": one snapshot per saved user, guarded by Lock.
        internal static readonly object Lock = new object();
        internal static readonly List<ParseUser> Saved = new List<ParseUser>();

        readonly Dictionary<string, object> fields = new Dictionary<string, object>();
        internal string id;          // set once the user is on the server
        internal string facebookId;  // set once linked to a Facebook account

        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }

        public static ParseUser CurrentUser { get; internal set; }
        public static ParseQuery<ParseUser> Query => new ParseQuery<ParseUser>();

        // Reading a missing key throws KeyNotFoundException, as Parse does.
        public object this[string key]
        {
            get => fields[key];
            set => fields[key] = value;
        }

        public bool ContainsKey(string key) => fields.ContainsKey(key);

        public T Get<T>(string key) => (T)fields[key];

        public Task SignUpAsync()
        {
            ParseUser snap = Copy();
            return Task.Run(() =>
            {
                lock (Lock)
                {
                    if (Saved.Any(u => u.Username == snap.Username))
                        throw new InvalidOperationException("Username " + snap.Username + " already taken.");
                    id = snap.id = Guid.NewGuid().ToString("N");
                    Saved.Add(snap);
                    CurrentUser = this;
                }
            });
        }

        public Task SaveAsync()
        {
            ParseUser snap = Copy();
            return Task.Run(() => { lock (Lock) Store(snap); });
        }

        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            return Task.Run(() =>
            {
                lock (Lock)
                {
                    ParseUser saved = Saved.Find(u => u.Username == username && u.Password == password);
                    if (saved == null) throw new InvalidOperationException("Invalid username/password.");
                    return CurrentUser = saved.Fresh();
                }
            });
        }

        /// <summary>For tests: empties the in-memory store and clears CurrentUser.</summary>
        public static void ResetForTests()
        {
            lock (Lock) { Saved.Clear(); CurrentUser = null; }
        }

        // Replaces the saved snapshot of the same user; the password stays if the client has none.
        // Call with Lock held.
        internal static void Store(ParseUser snap)
        {
            int i = Saved.FindIndex(u => u.id == snap.id);
            if (i < 0) throw new InvalidOperationException("The user must be signed up before it is saved.");
            snap.Password ??= Saved[i].Password;
            Saved[i] = snap;
        }

        internal ParseUser Copy()
        {
            var c = new ParseUser { id = id, facebookId = facebookId, Username = Username, Password = Password, Email = Email };
            foreach (var kv in fields) c.fields[kv.Key] = kv.Value;
            return c;
        }

        // A new client object built from a snapshot; like Parse, it does not carry the password.
        internal ParseUser Fresh()
        {
            ParseUser c = Copy();
            c.Password = null;
            return c;
        }
    }

    public class ParseQuery<T> where T : ParseUser
    {
        List<KeyValuePair<string, object>> conditions = new List<KeyValuePair<string, object>>();
        string orderKey;
        int limit = -1;

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            ParseQuery<T> q = Clone();
            q.conditions.Add(new KeyValuePair<string, object>(key, value));
            return q;
        }

        public ParseQuery<T> OrderByDescending(string key)
        {
            ParseQuery<T> q = Clone();
            q.orderKey = key;
            return q;
        }

        public ParseQuery<T> Limit(int count)
        {
            ParseQuery<T> q = Clone();
            q.limit = count;
            return q;
        }

        public Task<IEnumerable<T>> FindAsync() => Task.Run(() => (IEnumerable<T>)Run());

        public Task<T> FirstAsync() =>
            Task.Run(() => Run().FirstOrDefault() ?? throw new InvalidOperationException("No results matched the query."));

        ParseQuery<T> Clone()
        {
            var q = (ParseQuery<T>)MemberwiseClone();
            q.conditions = new List<KeyValuePair<string, object>>(conditions);
            return q;
        }

        List<T> Run()
        {
            lock (ParseUser.Lock)
            {
                IEnumerable<ParseUser> found = ParseUser.Saved.Where(u =>
                    conditions.All(c => u.ContainsKey(c.Key) && Equals(u[c.Key], c.Value)));
                if (orderKey != null)
                    found = found.OrderByDescending(u => u.ContainsKey(orderKey) ? u[orderKey] : null, Comparer<object>.Create(Compare));
                if (limit >= 0)
                    found = found.Take(limit);
                return found.Select(u => (T)u.Fresh()).ToList();
            }
        }

        // Missing values sort lowest; numbers compare as numbers, anything else as text.
        static int Compare(object a, object b)
        {
            if (a == null || b == null) return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            if (IsNumber(a) && IsNumber(b)) return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
            return string.CompareOrdinal(a.ToString(), b.ToString());
        }

        static bool IsNumber(object o) => o is int || o is long || o is float || o is double;
    }

    public static class ParseFacebookUtils
    {
        // The user linked to that Facebook id, or a new one signed up with a generated username.
        public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration)
        {
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(userId)) throw new ArgumentException("No Facebook id.");
                lock (ParseUser.Lock)
                {
                    ParseUser saved = ParseUser.Saved.Find(u => u.facebookId == userId);
                    if (saved == null)
                    {
                        saved = new ParseUser { id = Guid.NewGuid().ToString("N"), Username = Guid.NewGuid().ToString("N"), facebookId = userId };
                        ParseUser.Saved.Add(saved);
                    }
                    return ParseUser.CurrentUser = saved.Fresh();
                }
            });
        }

        // Links the user, saves it and makes it CurrentUser.
        public static Task LinkAsync(ParseUser user, string userId, string accessToken, DateTime expiration)
        {
            ParseUser snap = user.Copy();
            return Task.Run(() =>
            {
                if (string.IsNullOrEmpty(userId)) throw new ArgumentException("No Facebook id.");
                lock (ParseUser.Lock)
                {
                    if (ParseUser.Saved.Any(u => u.facebookId == userId && u.id != snap.id))
                        throw new InvalidOperationException("Another user is already linked to this Facebook account.");
                    snap.facebookId = userId;
                    ParseUser.Store(snap);
                    user.facebookId = userId;
                    ParseUser.CurrentUser = user;
                }
            });
        }

        public static bool IsLinked(ParseUser user) => user.facebookId != null;
    }
}
