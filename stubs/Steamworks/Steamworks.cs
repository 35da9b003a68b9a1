// Stand-in for Steamworks.NET (namespace Steamworks) and the Steam client behind it: a plain replacement for this
// project's tests, not Steamworks.NET nor Steam. One local user, other users, stats, achievements and leaderboards are
// kept in memory; callbacks and call results are delivered by SteamAPI.RunCallbacks. The client's data outlives
// EngineLoop.Reset (it is outside the game); the game's session (Init, callbacks, pending results) does not.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Steamworks
{
    public struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public bool Equals(CSteamID other) => m_SteamID == other.m_SteamID;
        public override bool Equals(object other) => other is CSteamID c && Equals(c);
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public static bool operator ==(CSteamID a, CSteamID b) => a.m_SteamID == b.m_SteamID;
        public static bool operator !=(CSteamID a, CSteamID b) => a.m_SteamID != b.m_SteamID;
        public override string ToString() => m_SteamID.ToString();
    }
    public struct SteamAPICall_t { public ulong m_SteamAPICall; }
    public struct SteamLeaderboard_t { public ulong m_SteamLeaderboard; }
    public struct SteamLeaderboardEntries_t { public ulong m_SteamLeaderboardEntries; }
    /// <summary>
    /// Lacks the details count and UGC handle that Steamworks.NET's struct has.
    /// </summary>
    public struct LeaderboardEntry_t { public CSteamID m_steamIDUser; public int m_nGlobalRank, m_nScore; }
    public struct LeaderboardFindResult_t { public SteamLeaderboard_t m_hSteamLeaderboard; public byte m_bLeaderboardFound; }
    /// <summary>
    /// Only the success and score-changed flags; Steamworks.NET's struct also carries the board,
    /// the score and the new and previous global ranks.
    /// </summary>
    public struct LeaderboardScoreUploaded_t { public byte m_bSuccess, m_bScoreChanged; }
    public struct LeaderboardScoresDownloaded_t { public SteamLeaderboard_t m_hSteamLeaderboard; public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries; public int m_cEntryCount; }
    public struct AvatarImageLoaded_t { public CSteamID m_steamID; public int m_iImage; }
    public struct GameOverlayActivated_t { public byte m_bActive; }
    /// <summary>
    /// Carries no fields here; Steam's callback reports the game id, the result and the user.
    /// </summary>
    public struct UserStatsReceived_t { }
    public enum ELeaderboardDataRequest { k_ELeaderboardDataRequestGlobal, k_ELeaderboardDataRequestGlobalAroundUser, k_ELeaderboardDataRequestFriends }
    public enum ELeaderboardUploadScoreMethod { k_ELeaderboardUploadScoreMethodNone, k_ELeaderboardUploadScoreMethodKeepBest, k_ELeaderboardUploadScoreMethodForceUpdate }

    public sealed class Callback<T>
    {
        readonly Action<T> func;
        Callback(Action<T> func) { this.func = func; }
        /// <summary>
        /// A created callback stays registered until the session ends, since there is no Unregister
        /// or Dispose; Steamworks.NET's Callback&lt;T&gt; can be unregistered or disposed.
        /// </summary>
        public static Callback<T> Create(Action<T> func)
        {
            var c = new Callback<T>(func);
            SteamClient.callbacks.Add(c);
            return c;
        }
        internal static void Post(T value, int afterFrame = -1) => SteamClient.queue.Enqueue(() =>
        {
            if (UnityEngine.Time.frameCount <= afterFrame) { Post(value, afterFrame); return; }
            foreach (object c in SteamClient.callbacks.ToArray()) if (c is Callback<T> cb) cb.func(value);
        });
    }

    public sealed class CallResult<T>
    {
        ulong call;
        public void Set(SteamAPICall_t hAPICall, Action<T, bool> func)
        {
            if (call != 0) SteamClient.waiting.Remove(call);
            call = hAPICall.m_SteamAPICall;
            // The handler always receives false for bIOFailure; real Steam can report an I/O
            // failure by passing true there.
            if (call != 0) SteamClient.waiting[call] = r => { call = 0; func((T)r, false); };
        }
        public bool IsActive() => call != 0 && SteamClient.waiting.ContainsKey(call);
    }

    internal static class SteamClient
    {
        internal class User
        {
            public string name;
            public bool friend, largeLoaded;
            public readonly int[] avatars = new int[3];
            public readonly Dictionary<string, double> stats = new Dictionary<string, double>(), pending = new Dictionary<string, double>();
            public double Read(string key) => pending.TryGetValue(key, out double v) || stats.TryGetValue(key, out v) ? v : 0;
        }

        static readonly int[] avatarSizes = { 32, 64, 184 };
        internal static readonly Dictionary<ulong, User> users = new Dictionary<ulong, User>();
        internal static readonly List<(string name, Dictionary<ulong, int> scores)> boards = new List<(string, Dictionary<ulong, int>)>();
        internal static readonly List<int> images = new List<int>();
        internal static ulong localId;
        internal static string language;
        internal static bool running, initialized, statsReceived;
        static ulong nextCall, nextDownload;

        internal static readonly List<object> callbacks = new List<object>();
        internal static readonly Dictionary<ulong, Action<object>> waiting = new Dictionary<ulong, Action<object>>();
        internal static readonly Dictionary<ulong, List<LeaderboardEntry_t>> downloads = new Dictionary<ulong, List<LeaderboardEntry_t>>();
        internal static readonly Queue<Action> queue = new Queue<Action>();

        static SteamClient() { EngineLoop.Resetting += EndSession; }

        // The game's session ends: what it registered goes, stats it did not store are lost.
        internal static void EndSession()
        {
            initialized = statsReceived = false;
            callbacks.Clear(); waiting.Clear(); downloads.Clear(); queue.Clear();
            foreach (User u in users.Values) u.pending.Clear();
        }

        internal static User Me
        {
            get
            {
                if (!initialized) throw new InvalidOperationException("Steamworks is not initialized.");
                return users[localId];
            }
        }

        internal static User Find(CSteamID id) { _ = Me; return users.TryGetValue(id.m_SteamID, out User u) ? u : null; }

        // A leaderboard's handle is its place in the list, from 1.
        internal static Dictionary<ulong, int> BoardNamed(string name, bool create)
        {
            int i = boards.FindIndex(x => x.name == name);
            if (i < 0 && create) { boards.Add((name, new Dictionary<ulong, int>())); i = boards.Count - 1; }
            return i < 0 ? null : boards[i].scores;
        }
        internal static Dictionary<ulong, int> BoardOf(SteamLeaderboard_t h) { _ = Me; return h.m_SteamLeaderboard >= 1 && h.m_SteamLeaderboard <= (ulong)boards.Count ? boards[(int)h.m_SteamLeaderboard - 1].scores : null; }

        // Highest score first; equal scores keep the order they were first entered in. Ranks are 1-based.
        internal static List<LeaderboardEntry_t> Ranked(Dictionary<ulong, int> b) => b.OrderByDescending(e => e.Value)
            .Select((e, i) => new LeaderboardEntry_t { m_steamIDUser = new CSteamID(e.Key), m_nGlobalRank = i + 1, m_nScore = e.Value }).ToList();

        internal static SteamAPICall_t Call(object result)
        {
            ulong h = ++nextCall;
            queue.Enqueue(() => { if (waiting.Remove(h, out Action<object> f)) f(result); });
            return new SteamAPICall_t { m_SteamAPICall = h };
        }

        internal static ulong Keep(List<LeaderboardEntry_t> rows) { downloads[++nextDownload] = rows; return nextDownload; }

        // What is queued while callbacks run waits for the next RunCallbacks, unless a handler calls RunCallbacks itself.
        internal static void Run() { for (int n = queue.Count; n > 0 && queue.Count > 0; n--) queue.Dequeue()(); }

        // Small and medium avatars are at hand; a large one loads on first request (-1, then AvatarImageLoaded_t in a later frame).
        internal static int Avatar(CSteamID id, int size)
        {
            User u = Find(id);
            if (u == null) return 0;
            if (u.avatars[size] == 0) { images.Add(avatarSizes[size]); u.avatars[size] = images.Count; }
            if (size == 2 && !u.largeLoaded)
            {
                u.largeLoaded = true;
                Callback<AvatarImageLoaded_t>.Post(new AvatarImageLoaded_t { m_steamID = id, m_iImage = u.avatars[size] }, UnityEngine.Time.frameCount);
                return -1;
            }
            return u.avatars[size];
        }
    }

    public static class SteamAPI
    {
        public static bool Init() => SteamClient.initialized = SteamClient.running;
        public static void Shutdown() => SteamClient.EndSession();
        public static void RunCallbacks() { if (SteamClient.initialized) SteamClient.Run(); }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { _ = SteamClient.Me; return new CSteamID(SteamClient.localId); }
    }

    public static class SteamApps
    {
        public static string GetCurrentGameLanguage() { _ = SteamClient.Me; return SteamClient.language; }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() => SteamClient.Me.name;
        public static string GetFriendPersonaName(CSteamID steamIDFriend) => SteamClient.Find(steamIDFriend)?.name ?? "[unknown]";
        public static int GetSmallFriendAvatar(CSteamID steamIDFriend) => SteamClient.Avatar(steamIDFriend, 0);
        public static int GetMediumFriendAvatar(CSteamID steamIDFriend) => SteamClient.Avatar(steamIDFriend, 1);
        public static int GetLargeFriendAvatar(CSteamID steamIDFriend) => SteamClient.Avatar(steamIDFriend, 2);
    }

    public static class SteamUtils
    {
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            _ = SteamClient.Me;
            bool ok = iImage >= 1 && iImage <= SteamClient.images.Count;
            pnWidth = pnHeight = ok ? (uint)SteamClient.images[iImage - 1] : 0;
            return ok;
        }

        // Avatars are blank: every byte of the RGBA image is 0.
        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            if (!GetImageSize(iImage, out uint w, out _) || nDestBufferSize < w * w * 4 || pubDest.Length < w * w * 4) return false;
            Array.Clear(pubDest, 0, (int)(w * w * 4));
            return true;
        }
    }

    public static class SteamUserStats
    {
        // The user's stats arrive at the next RunCallbacks, with UserStatsReceived_t; until then GetStat fails.
        public static bool RequestCurrentStats()
        {
            _ = SteamClient.Me;
            SteamClient.queue.Enqueue(() => SteamClient.statsReceived = true);
            Callback<UserStatsReceived_t>.Post(new UserStatsReceived_t());
            return true;
        }
        /// <summary>
        /// Once stats have arrived, any name succeeds and reads 0 if it was never set; Steam
        /// returns false for a stat the app does not define or one read with the other type.
        /// </summary>
        public static bool GetStat(string pchName, out int pData) { pData = SteamClient.statsReceived ? (int)SteamClient.Me.Read("s:" + pchName) : 0; return SteamClient.statsReceived; }
        public static bool GetStat(string pchName, out float pData) { pData = SteamClient.statsReceived ? (float)SteamClient.Me.Read("s:" + pchName) : 0; return SteamClient.statsReceived; }
        /// <summary>
        /// Setting succeeds for any name, even before stats have arrived; Steam fails until the
        /// current stats are received and for undefined stats.
        /// </summary>
        public static bool SetStat(string pchName, int nData) { SteamClient.Me.pending["s:" + pchName] = nData; return true; }
        public static bool SetStat(string pchName, float fData) { SteamClient.Me.pending["s:" + pchName] = fData; return true; }
        public static bool SetAchievement(string pchName) { SteamClient.Me.pending["a:" + pchName] = 1; return true; }
        public static bool ClearAchievement(string pchName) { SteamClient.Me.pending["a:" + pchName] = 0; return true; }
        /// <summary>
        /// Returns true even before stats arrive or for an unknown name; Steam returns false in
        /// both cases.
        /// </summary>
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = SteamClient.Me.Read("a:" + pchName) != 0; return true; }

        /// <summary>
        /// Commits at once and posts no UserStatsStored_t; Steam stores asynchronously and reports
        /// the outcome through that callback.
        /// </summary>
        public static bool StoreStats()
        {
            SteamClient.User me = SteamClient.Me;
            foreach (var kv in me.pending) me.stats[kv.Key] = kv.Value;
            me.pending.Clear();
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            SteamClient.User me = SteamClient.Me;
            foreach (var d in new[] { me.stats, me.pending })
                foreach (string k in d.Keys.ToList()) if (k.StartsWith("s:") || bAchievementsToo) d.Remove(k);
            return true;
        }

        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            _ = SteamClient.Me;
            int i = SteamClient.boards.FindIndex(b => b.name == pchLeaderboardName);
            return SteamClient.Call(new LeaderboardFindResult_t
            {
                m_hSteamLeaderboard = new SteamLeaderboard_t { m_SteamLeaderboard = (ulong)(i + 1) },
                m_bLeaderboardFound = (byte)(i < 0 ? 0 : 1)
            });
        }

        /// <summary>
        /// Score details are ignored and never stored; Steam keeps them with the entry.
        /// </summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            Dictionary<ulong, int> b = SteamClient.BoardOf(hSteamLeaderboard);
            if (b == null) return default;
            bool changed = !b.TryGetValue(SteamClient.localId, out int old) || eLeaderboardUploadScoreMethod != ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest || nScore > old;
            if (changed) b[SteamClient.localId] = nScore;
            return SteamClient.Call(new LeaderboardScoreUploaded_t { m_bSuccess = 1, m_bScoreChanged = (byte)(changed ? 1 : 0) });
        }

        // Global: ranks start..end. Around user: offsets from the user's rank, the window shifted to stay on the board
        // (none if the user has no entry). Friends: the user's and the friends' entries, the range ignored.
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            Dictionary<ulong, int> b = SteamClient.BoardOf(hSteamLeaderboard);
            if (b == null) return default;
            List<LeaderboardEntry_t> all = SteamClient.Ranked(b), rows;
            switch (eLeaderboardDataRequest)
            {
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal:
                    rows = all.FindAll(e => e.m_nGlobalRank >= nRangeStart && e.m_nGlobalRank <= nRangeEnd);
                    break;
                case ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends:
                    rows = all.FindAll(e => e.m_steamIDUser.m_SteamID == SteamClient.localId || SteamClient.Find(e.m_steamIDUser)?.friend == true);
                    break;
                default:
                    int me = all.FindIndex(e => e.m_steamIDUser.m_SteamID == SteamClient.localId), count = nRangeEnd - nRangeStart + 1;
                    rows = me < 0 || count <= 0 ? new List<LeaderboardEntry_t>() : all.Skip(Mathf.Clamp(me + nRangeStart, 0, Math.Max(0, all.Count - count))).Take(count).ToList();
                    break;
            }
            return SteamClient.Call(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = SteamClient.Keep(rows) },
                m_cEntryCount = rows.Count
            });
        }

        /// <summary>
        /// pDetails is left untouched; Steam copies the stored details into it.
        /// </summary>
        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            _ = SteamClient.Me;
            bool ok = SteamClient.downloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out var rows) && index >= 0 && index < rows.Count;
            pLeaderboardEntry = ok ? rows[index] : default;
            return ok;
        }
    }

    // Host calls that drive the Steam client.
    public static class SteamClientHost
    {
        // Steam runs with this local user (added if new); SteamAPI.Init then succeeds.
        public static void Start(ulong id, string name, string language = "english")
        {
            AddUser(id, name);
            SteamClient.localId = id;
            SteamClient.language = language;
            SteamClient.running = true;
        }

        // Steam is not running: SteamAPI.Init fails and the API throws, as it does uninitialised.
        public static void StartNotRunning() => SteamClient.running = false;

        // Forgets every user, stat, achievement and leaderboard, and ends the game's Steam session.
        public static void Reset()
        {
            SteamClient.EndSession();
            SteamClient.users.Clear(); SteamClient.boards.Clear(); SteamClient.images.Clear();
            SteamClient.running = false;
            SteamClient.localId = 0;
        }

        public static void AddUser(ulong id, string name, bool friend = false)
        {
            if (!SteamClient.users.TryGetValue(id, out SteamClient.User u)) SteamClient.users[id] = u = new SteamClient.User();
            u.name = name;
            u.friend = friend;
        }

        public static void SetStat(ulong user, string name, int value) => SteamClient.users[user].stats["s:" + name] = value;
        public static void AddLeaderboard(string name) => SteamClient.BoardNamed(name, true);
        public static void SetLeaderboardScore(string board, ulong user, int score) => SteamClient.BoardNamed(board, true)[user] = score;
        public static int? GetLeaderboardScore(string board, ulong user) => SteamClient.BoardNamed(board, false)?.TryGetValue(user, out int s) == true ? s : null;

        // The Steam overlay opens or closes: GameOverlayActivated_t at the next RunCallbacks.
        public static void SetOverlayActive(bool active)
        {
            if (SteamClient.initialized) Callback<GameOverlayActivated_t>.Post(new GameOverlayActivated_t { m_bActive = (byte)(active ? 1 : 0) });
        }
    }
}
