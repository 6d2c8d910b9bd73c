// Stand-in for Netcode for GameObjects (Unity.Netcode): one local host or client with no remote
// peer, so RPC methods run where they are called, as Netcode's host-local calls do.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute { }

    public struct ServerRpcReceiveParams
    {
        public ulong SenderClientId;
    }

    public struct ServerRpcParams
    {
        public ServerRpcReceiveParams Receive;
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }

        public event Action OnServerStarted;
        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;

        public bool IsServer { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsListening { get; private set; }
        public ulong LocalClientId { get; private set; }

        void Awake()
        {
            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        // Server and client in one: spawns the NetworkObjects already in the loaded scenes.
        public bool StartHost()
        {
            IsServer = IsHost = IsListening = true;
            foreach (var o in Engine.All().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<NetworkObject>()).Where(o => o != null && !o.IsSpawned).ToList())
                o.Spawn();
            OnServerStarted?.Invoke();
            OnClientConnectedCallback?.Invoke(LocalClientId);
            return true;
        }

        // The connection to another program's host over Steam is outside the stand-in.
        public bool StartClient()
        {
            IsListening = true;
            return true;
        }

        /// <summary>
        /// discardMessageQueue is ignored in this stub.
        /// </summary>
        public void Shutdown(bool discardMessageQueue = false)
        {
            foreach (var o in NetworkObject.spawned.ToList())
            {
                o.Despawn();
                if (o.IsPlayerObject) Destroy(o.gameObject);
            }
            IsServer = IsHost = IsListening = false;
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        internal static readonly List<NetworkObject> spawned = new List<NetworkObject>();

        public bool IsSpawned { get; private set; }
        public bool IsPlayerObject { get; private set; }
        public ulong OwnerClientId { get; private set; }

        /// <summary>
        /// destroyWithScene is ignored here, unlike Netcode, which despawns such objects when their
        /// scene unloads.
        /// </summary>
        public void Spawn(bool destroyWithScene = false)
        {
            IsSpawned = true;
            spawned.Add(this);
            foreach (var b in GetComponents<NetworkBehaviour>()) b.OnNetworkSpawn();
        }

        public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false)
        {
            OwnerClientId = clientId;
            IsPlayerObject = true;
            Spawn(destroyWithScene);
        }

        internal void Despawn()
        {
            IsSpawned = false;
            spawned.Remove(this);
            foreach (var b in GetComponents<NetworkBehaviour>()) b.OnNetworkDespawn();
        }
    }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public NetworkObject NetworkObject => GetComponent<NetworkObject>();
        public bool IsOwner => NetworkObject.OwnerClientId == NetworkManager.LocalClientId;
        public bool IsServer => NetworkManager.IsServer;
        public bool IsHost => NetworkManager.IsHost;

        public virtual void OnNetworkSpawn() { }
        public virtual void OnNetworkDespawn() { }
    }
}
