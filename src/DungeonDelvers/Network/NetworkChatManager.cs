/*
 * Relays chat text through the server. Any client may call SendMessageToServerRpc without owning
 * the object, and the server rebroadcasts the text as a client RPC. That RPC raises the static
 * OnChatMessageRecieved event on every client, the sender included.
 */
using Unity.Netcode;
using UnityEngine;

namespace DungeonDelvers.Network
{
    public class NetworkChatManager : NetworkBehaviour
    {
        public static NetworkChatManager Instance { get; private set; }

        public delegate void ChatMessageRecieved(string message);

        public static event ChatMessageRecieved OnChatMessageRecieved;

        NetworkObject networkObject;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                networkObject = GetComponent<NetworkObject>();
                // The server spawns the object on the network if it is not already spawned, passing
                // false so it is not destroyed with its scene; clients get it from the server.
                if (!networkObject.IsSpawned && NetworkManager.Singleton.IsServer)
                {
                    networkObject.Spawn(false);
                }
            }
            else
            {
                Destroy(gameObject);
            }

            Debug.Log("Setting up network chat singleton");
        }

        private void OnDisable()
        {
            // Clearing the singleton on disable lets a later instance claim it in Awake; a duplicate
            // that destroys itself leaves the original in place.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        

        public override void OnNetworkSpawn()
        {
            Debug.Log("Setting up network chat");
        }

        [ServerRpc(RequireOwnership = false)] public void SendMessageToServerRpc(string message) 
        {
            SendMessageToClientRpc(message);
        }

        [ClientRpc] public void SendMessageToClientRpc(string message)
        {
            OnChatMessageRecieved?.Invoke(message);
        }

    }
}
