// Stand-in for Steam (Steamworks, Steamworks.Data, Facepunch.Steamworks) and the Facepunch
// transport (Netcode.Transports.Facepunch): the local user comes from STEAM_ID and STEAM_NAME, and
// lobbies live in a directory (STEAM_LOBBY_DIR) shared by every program on the machine, one file a
// lobby. Callbacks run when the transport pumps them, never inside the call that caused them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Facepunch.Steamworks;
using Steamworks;
using Steamworks.Data;
using UnityEngine;

namespace Facepunch.Steamworks
{
    /// <summary>
    /// One lobby's file in the lobby directory.
    /// </summary>
    public class LobbyRecord
    {
        public ulong Id { get; set; }
        public ulong Owner { get; set; }
        public List<Friend> Members { get; set; } = new List<Friend>();
        public int MaxMembers { get; set; }
        public bool Public { get; set; }
        public bool Joinable { get; set; } = true;
        public ulong GameServer { get; set; }
        public Dictionary<string, string> Data { get; set; } = new Dictionary<string, string>();

        static string Dir => Environment.GetEnvironmentVariable("STEAM_LOBBY_DIR") ?? Path.Combine(Path.GetTempPath(), "steam-lobbies");
        static string PathOf(ulong id) => Path.Combine(Dir, id + ".json");

        public static LobbyRecord Load(ulong id) => Read(PathOf(id));

        public static IEnumerable<LobbyRecord> All()
            => Directory.Exists(Dir) ? Directory.GetFiles(Dir, "*.json").Select(Read).Where(r => r != null) : Enumerable.Empty<LobbyRecord>();

        static LobbyRecord Read(string path)
        {
            try { return JsonSerializer.Deserialize<LobbyRecord>(File.ReadAllText(path)); }
            catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException) { return null; }
        }

        // Written to a temporary file and moved over the old one, so readers never see half a file.
        public void Save()
        {
            Directory.CreateDirectory(Dir);
            var temp = PathOf(Id) + "." + Environment.ProcessId;
            File.WriteAllText(temp, JsonSerializer.Serialize(this));
            File.Move(temp, PathOf(Id), true);
        }

        public void Delete() => File.Delete(PathOf(Id));
    }
}

namespace Steamworks
{
    public struct SteamId
    {
        public ulong Value { get; set; }

        public static implicit operator SteamId(ulong value) => new SteamId { Value = value };
        public static implicit operator ulong(SteamId id) => id.Value;
        public override string ToString() => Value.ToString();
    }

    public struct Friend
    {
        public SteamId Id { get; set; }
        public string Name { get; set; }
    }

    public enum Result { OK = 1, Fail = 2 }

    public enum RoomEnter { Success = 1, DoesntExist = 2, NotAllowed = 3, Full = 4 }

    public static class SteamClient
    {
        internal static readonly Queue<Action> callbacks = new Queue<Action>();

        public static SteamId SteamId { get; } = ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_ID"), out var id) ? id : 76561197960265728UL + (ulong)Environment.ProcessId;
        public static string Name { get; } = Environment.GetEnvironmentVariable("STEAM_NAME") ?? "Player" + Environment.ProcessId;
        internal static Friend Me => new Friend { Id = SteamId, Name = Name };

        // A program started with "+connect_lobby <id>" was invited to that lobby by its owner.
        public static void Init(uint appid)
        {
            // This stub ignores the appid. It turns "+connect_lobby <id>" into a queued invite and
            // join request, unlike Steam, which leaves that argument for the game to read from its
            // own command line.
            var args = Environment.GetCommandLineArgs();
            int i = Array.IndexOf(args, "+connect_lobby");
            if (i < 0 || i + 1 >= args.Length || !ulong.TryParse(args[i + 1], out var lobbyId)) return;
            SteamMatchmaking.Invite(new Lobby(lobbyId));
            SteamFriends.RequestJoin(new Lobby(lobbyId));
        }

        public static void RunCallbacks()
        {
            SteamMatchmaking.Poll();
            while (callbacks.Count > 0) callbacks.Dequeue()();
        }
    }

    public static class SteamFriends
    {
        public static event Action<Lobby, SteamId> OnGameLobbyJoinRequested;

        internal static void RequestJoin(Lobby lobby) => SteamClient.callbacks.Enqueue(() => OnGameLobbyJoinRequested?.Invoke(lobby, lobby.Owner.Id));
    }

    public static class SteamMatchmaking
    {
        // The lobbies the local user is in, as last seen, to tell the changes that others make.
        static readonly Dictionary<ulong, LobbyRecord> joined = new Dictionary<ulong, LobbyRecord>();

        public static event Action<Result, Lobby> OnLobbyCreated;
        public static event Action<Lobby> OnLobbyEntered;
        public static event Action<Lobby, Friend> OnLobbyMemberJoined;
        public static event Action<Lobby, Friend> OnLobbyMemberLeave;
        public static event Action<Friend, Lobby> OnLobbyInvite;
        public static event Action<Lobby, uint, ushort, SteamId> OnLobbyGameCreated;

        public static Task<Lobby?> CreateLobbyAsync(int maxMembers = 250)
        {
            var record = new LobbyRecord { Id = 109775240000000000UL + (ulong)Random.Shared.Next(), Owner = SteamClient.SteamId, MaxMembers = maxMembers };
            record.Members.Add(SteamClient.Me);
            record.Save();
            var lobby = new Lobby(record.Id);
            SteamClient.callbacks.Enqueue(() => OnLobbyCreated?.Invoke(Result.OK, lobby));
            Entered(lobby, record);
            return Task.FromResult<Lobby?>(lobby);
        }

        internal static void Entered(Lobby lobby, LobbyRecord record)
        {
            joined[lobby.Id] = record;
            SteamClient.callbacks.Enqueue(() => OnLobbyEntered?.Invoke(lobby));
        }

        internal static void Left(Lobby lobby) => joined.Remove(lobby.Id);

        internal static void Invite(Lobby lobby) => SteamClient.callbacks.Enqueue(() => OnLobbyInvite?.Invoke(lobby.Owner, lobby));

        // Members that came or went, and a game server that was set, since the last look.
        internal static void Poll()
        {
            foreach (var (id, seen) in joined.ToList())
            {
                var now = LobbyRecord.Load(id);
                var lobby = new Lobby(id);
                if (now == null) { joined.Remove(id); continue; }
                joined[id] = now;
                foreach (var m in now.Members.Where(m => m.Id != SteamClient.SteamId && seen.Members.All(s => s.Id != m.Id)))
                    SteamClient.callbacks.Enqueue(() => OnLobbyMemberJoined?.Invoke(lobby, m));
                foreach (var m in seen.Members.Where(s => now.Members.All(m => m.Id != s.Id)))
                    SteamClient.callbacks.Enqueue(() => OnLobbyMemberLeave?.Invoke(lobby, m));
                if (now.GameServer != 0 && now.GameServer != seen.GameServer)
                    SteamClient.callbacks.Enqueue(() => OnLobbyGameCreated?.Invoke(lobby, 0, 0, now.GameServer));
            }
        }
    }
}

namespace Steamworks.Data
{
    public struct Lobby
    {
        public Lobby(SteamId id) { Id = id; }

        public SteamId Id { get; }

        // A lobby that is gone reads as an empty one.
        LobbyRecord Record => LobbyRecord.Load(Id) ?? new LobbyRecord();

        public Friend Owner
        {
            get
            {
                var r = Record;
                return r.Members.FirstOrDefault(m => m.Id == r.Owner);
            }
        }

        public int MemberCount => Record.Members.Count;
        public int MaxMembers => Record.MaxMembers;
        public IEnumerable<KeyValuePair<string, string>> Data => Record.Data;

        public string GetData(string key) => Record.Data.TryGetValue(key, out var v) ? v : "";

        bool Change(Action<LobbyRecord> edit)
        {
            var r = LobbyRecord.Load(Id);
            if (r == null) return false;
            edit(r);
            r.Save();
            return true;
        }

        public bool SetData(string key, string value) => Change(r => r.Data[key] = value);
        public bool SetPublic() => Change(r => r.Public = true);
        public bool SetPrivate() => Change(r => r.Public = false);
        public bool SetJoinable(bool b) => Change(r => r.Joinable = b);
        public void SetGameServer(SteamId steamServer) => Change(r => r.GameServer = steamServer);

        public Task<RoomEnter> Join()
        {
            var r = LobbyRecord.Load(Id);
            var result = r == null ? RoomEnter.DoesntExist
                : !r.Joinable ? RoomEnter.NotAllowed
                : r.Members.Count >= r.MaxMembers ? RoomEnter.Full
                : RoomEnter.Success;
            if (result == RoomEnter.Success)
            {
                r.Members.Add(SteamClient.Me);
                r.Save();
                SteamMatchmaking.Entered(this, r);
            }
            return Task.FromResult(result);
        }

        // The lobby goes when its last member leaves; the owner's leaving hands it to the next member.
        public void Leave()
        {
            SteamMatchmaking.Left(this);
            var r = LobbyRecord.Load(Id);
            if (r == null) return;
            r.Members.RemoveAll(m => m.Id == SteamClient.SteamId);
            if (r.Members.Count == 0) { r.Delete(); return; }
            if (r.Owner == SteamClient.SteamId) r.Owner = r.Members[0].Id;
            r.Save();
        }
    }

    public struct LobbyQuery
    {
        int? maxResults;

        public LobbyQuery WithMaxResults(int max)
        {
            maxResults = max;
            return this;
        }

        // The public, joinable lobbies, at most maxResults of them; null when there are none.
        public Task<Lobby[]> RequestAsync()
        {
            var found = LobbyRecord.All().Where(r => r.Public && r.Joinable).Take(maxResults ?? 50).Select(r => new Lobby(r.Id)).ToArray();
            return Task.FromResult(found.Length == 0 ? null : found);
        }
    }
}

namespace Netcode.Transports.Facepunch
{
    public class FacepunchTransport : MonoBehaviour
    {
        public uint steamAppId = 480;
        public ulong targetSteamId;

        void Awake() => SteamClient.Init(steamAppId);

        void Update() => SteamClient.RunCallbacks();
    }
}
