/*
 * Ties Steam lobbies to Unity Netcode sessions through the Facepunch transport. A host calls
 * SetLobbyPreferences and then InitiateHost, which creates a Steam lobby and starts the host. The
 * OnLobbyCreated callback then applies visibility, marks the owner as game server and writes the
 * name and level data. A joining player reaches OnLobbyEntered, either directly or after the
 * join-request handler joins the invited lobby, and InitiateClient points the transport at the
 * lobby owner's Steam id before starting the client. CurrentLobby is the shared state read by
 * GetLobbyData and cleared by Disconnect, which also shuts down networking and returns to the main
 * menu.
 */
using Netcode.Transports.Facepunch;
using System;
using System.Linq;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;
using Steamworks.Data;

namespace DungeonDelvers.Network
{
    public class SteamNetworkManager : NetworkBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Start; it stays null until some Start has run.
        /// </summary>
        public static SteamNetworkManager Instance { get; private set; }

        /// <summary>
        /// Fetched from the same game object in Start; InitiateClient writes its targetSteamId, so
        /// Start must have run first.
        /// </summary>
        private FacepunchTransport SteamTransport;

        /// <summary>
        /// Null until a lobby is created or joined, and reset to null by Disconnect.
        /// </summary>
        public Lobby? CurrentLobby { get; private set; }

        /// <summary>
        /// Passed as the member limit to CreateLobbyAsync.
        /// </summary>
        public ushort maxPlayers { get; private set; } = 4;

        public void Start()
        {
            if (Instance == null)
                Instance = this;
            else
            {
                Destroy(gameObject);
                // The return keeps a duplicate from subscribing the Steam callbacks before it is
                // destroyed.
                return;
            }

            SteamTransport = GetComponent<FacepunchTransport>();
            // These are static Steam events, so OnDisable removes each handler added here.
            SteamMatchmaking.OnLobbyCreated += SteamMatchmaking_OnLobbyCreated;
            SteamMatchmaking.OnLobbyEntered += SteamMatchmaking_OnLobbyEntered;
            SteamMatchmaking.OnLobbyMemberJoined += SteamMatchmaking_OnLobbyMemberJoined;
            SteamMatchmaking.OnLobbyMemberLeave += SteamMatchmaking_OnLobbyMemberLeave;
            SteamMatchmaking.OnLobbyInvite += SteamMatchmaking_OnLobbyInvite;
            SteamMatchmaking.OnLobbyGameCreated += SteamMatchmaking_OnLobbyGameCreated;

            SteamFriends.OnGameLobbyJoinRequested += SteamFriends_OnGameLobbyJoinRequest;
        }

        #region Steamworks Callbacks

        private void OnDisable()
        {
            SteamMatchmaking.OnLobbyCreated -= SteamMatchmaking_OnLobbyCreated;
            SteamMatchmaking.OnLobbyEntered -= SteamMatchmaking_OnLobbyEntered;
            SteamMatchmaking.OnLobbyMemberJoined -= SteamMatchmaking_OnLobbyMemberJoined;
            SteamMatchmaking.OnLobbyMemberLeave -= SteamMatchmaking_OnLobbyMemberLeave;
            SteamMatchmaking.OnLobbyInvite -= SteamMatchmaking_OnLobbyInvite;
            SteamMatchmaking.OnLobbyGameCreated -= SteamMatchmaking_OnLobbyGameCreated;

            SteamFriends.OnGameLobbyJoinRequested -= SteamFriends_OnGameLobbyJoinRequest;
        }

        /// <summary>
        /// Awaits the join and records the lobby only when Steam reports Success; on any other
        /// result CurrentLobby keeps its previous value.
        /// </summary>
        private async void SteamFriends_OnGameLobbyJoinRequest(Lobby lobby, SteamId id)
        {
            RoomEnter joinedLobby = await lobby.Join();
            if (joinedLobby != RoomEnter.Success)
            {
                Debug.LogError("OnGameLobbyJoinRequest: Failed to join lobby");
            }
            else
            {
                CurrentLobby = lobby;
                Debug.Log("OnGameLobbyJoinRequest: Joined lobby");
            }
        }

        /// <summary>
        /// Reached after SetGameServer in OnLobbyCreated names the owner as game server; apart from
        /// logging, its only effect is loading the Lobby scene.
        /// </summary>
        private void SteamMatchmaking_OnLobbyGameCreated(Lobby lobby, uint arg2, ushort arg3, SteamId id)
        {
            Debug.Log($"OnLobbyGameCreated: {lobby.Owner.Name} created a game lobby");
            Debug.Log("Lobby Owner Steam Id: " + lobby.Owner.Id);
            Debug.Log("Lobby Id" + lobby.Id);

            // Go to lobby scene.
            SceneManager.LoadScene("Lobby");
        }

        /// <summary>
        /// This handler and the two member handlers below only log; membership is not otherwise
        /// tracked here.
        /// </summary>
        private void SteamMatchmaking_OnLobbyInvite(Friend friend, Lobby lobby)
        {
            Debug.Log($"OnLobbyInvite: Lobby invite from {friend.Name}");
        }

        private void SteamMatchmaking_OnLobbyMemberLeave(Lobby lobby, Friend friend)
        {
            Debug.Log($"OnLobbyMemberLeave: {friend.Name} has left the lobby");
        }

        private void SteamMatchmaking_OnLobbyMemberJoined(Lobby lobby, Friend friend)
        {
            Debug.Log($"OnLobbyMemberJoined: {friend.Name} has joined the lobby");
        }

        /// <summary>
        /// The in-lobby flag is set for host and client alike; only non-hosts go on to record the
        /// lobby and connect.
        /// </summary>
        private void SteamMatchmaking_OnLobbyEntered(Lobby lobby)
        {
            ApplicationController.Instance.SetInLobby(true);


            // StartHost is already called by the person who's lobby you enter, so skip this.
            if (NetworkManager.Singleton.IsHost) return;

            CurrentLobby = lobby;
            Debug.Log($"OnLobbyEntered: Successfully joined {lobby.Owner.Name}'s lobby");

            Debug.Log($"Lobby currently has {lobby.MemberCount} players");

            Debug.Log("Lobby Data: " + lobby.Data);
            // The owner's Steam id is the transport target because the owner started the host in
            // InitiateHost.
            InitiateClient(lobby.Owner.Id);
        }

        private void SteamMatchmaking_OnLobbyCreated(Result result, Lobby lobby)
        {
            if (result != Result.OK)
            {
                Debug.Log("OnLobbyCreated: Lobby result was not OK");
            }
            // Visibility comes from isLobbyPublic, so SetLobbyPreferences must run before
            // InitiateHost for the chosen settings to apply.
            if (isLobbyPublic)
            {
                lobby.SetPublic();
            }
            else
            {
                lobby.SetPrivate();
            }

            lobby.SetJoinable(true);
            // Naming the owner as game server is what leads to OnLobbyGameCreated and the scene
            // change.
            lobby.SetGameServer(lobby.Owner.Id);
            // The given lobby, since CurrentLobby may still be null if this callback runs before
            // CreateLobbyAsync returns to InitiateHost.
            SetLobbyData(lobby);
        }

        #endregion Steamworks Callbacks

        #region Initiate Host/Client

        public async void InitiateHost()
        {
            // Subscribed before StartHost so the server start is logged.
            NetworkManager.Singleton.OnServerStarted += OnServerStarted;

            ApplicationController.Instance.clientId = NetworkManager.Singleton.LocalClientId;
            Lobby? lobby = await SteamMatchmaking.CreateLobbyAsync(maxPlayers);

            CurrentLobby = lobby;

            // When creation fails, CurrentLobby stays null and neither the host nor
            // ApplicationController is started.
            if (!lobby.HasValue)
            {
                return;
            }

            ApplicationController.Instance.HostCreated();
            NetworkManager.Singleton.StartHost();
        }

        /// <summary>
        /// Called from OnLobbyEntered for non-hosts; the connect and disconnect handlers added here
        /// are removed in Disconnect.
        /// </summary>
        public void InitiateClient(SteamId steamId)
        {
            NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
            NetworkManager.Singleton.OnClientDisconnectCallback += OnClientDisconnected;

            Debug.Log("InitiateClient: Setting transport targetSteamId: " + steamId.Value);
            SteamTransport.targetSteamId = steamId;

            ApplicationController.Instance.clientId = NetworkManager.Singleton.LocalClientId;

            // SetClient runs only when StartClient reports true; a false result is just logged.
            if (NetworkManager.Singleton.StartClient())
            {
                ApplicationController.Instance.SetClient();
                Debug.Log("InitiateClient: Successfully started client");
            }
            else
            {
                Debug.Log("InitiateClient: Failed to start client");
            }
        }

        #endregion Initiate Host/Client

        #region Network Manager Callbacks

        private void OnServerStarted()
        {
            Debug.Log("OnServerStarted: Server Started");
        }

        private void OnClientConnected(ulong clientId)
        {
            Debug.Log("OnClientConnected: Client Connected");
        }

        private void OnClientDisconnected(ulong clientId)
        {
            Debug.Log("OnClientDisconnected: Client Disconnected");
        }

        #endregion Network Manager Callbacks

        #region  Disconnect/Close Lobby

        public void Disconnect()
        {
            // The lobby is left before NetworkManager is checked, so with no NetworkManager the
            // player still leaves the lobby but shutdown, the ApplicationController notice and the
            // scene load are skipped.
            CurrentLobby?.Leave();

            if (NetworkManager.Singleton == null)
                return;

            // Each role removes only what it added: the host subscribed OnServerStarted in
            // InitiateHost, clients the connect callbacks in InitiateClient.
            if (NetworkManager.Singleton.IsHost)
                NetworkManager.Singleton.OnServerStarted -= OnServerStarted;
            else
            {
                NetworkManager.Singleton.OnClientConnectedCallback -= OnClientConnected;
                NetworkManager.Singleton.OnClientDisconnectCallback -= OnClientDisconnected;
            }

            CurrentLobby = null;

            // Passing true discards queued outgoing messages instead of sending them.
            NetworkManager.Singleton.Shutdown(true);
            ApplicationController.Instance.Disconnected();

            SceneManager.LoadScene("MainMenu");
            Debug.Log("Disconnected");
        }

        /// <summary>
        /// Runs on the server and fans out through CloseLobbyClientRpc, so each connected client,
        /// the host included, leaves its Steam lobby.
        /// </summary>
        [ServerRpc]
        public void CloseLobbyServerRpc()
        {
            Debug.Log("Closing Lobby");
            CloseLobbyClientRpc();
        }

        [ClientRpc]
        public void CloseLobbyClientRpc()
        {
            // Clients that are not the host may have no current lobby, so guard against null.
            CurrentLobby?.Leave();
        }

        #endregion Disconnect/Close Lobby

        #region Lobby Preferences

        /// <summary>
        /// Set only by SetLobbyPreferences; if it is never called, isLobbyPublic and
        /// difficultyLevel keep false and 0, giving a private lobby at level 0.
        /// </summary>
        public string lobbyName { get; private set; }
        public bool isLobbyPublic { get; private set; }
        public int difficultyLevel { get; private set; }

        public void SetLobbyPreferences(string name, int level, bool isPublic)
        {
            lobbyName = name;
            difficultyLevel = level;
            isLobbyPublic = isPublic;
        }

        /// <summary>
        /// Lobby data values are strings, so the level is written as text, e.g. 2 becomes "2";
        /// GetLobbyData reads these keys back.
        /// </summary>
        private void SetLobbyData(Lobby lobby) 
        {
            lobby.SetData("name", lobbyName);
            lobby.SetData("level", difficultyLevel.ToString());
        }

        public string GetLobbyData(string key)
        {
            // Yields null when there is no current lobby, because the null-conditional
            // short-circuits.
            return CurrentLobby?.GetData(key);
        }

        #endregion Lobby Preferences
    }
}
