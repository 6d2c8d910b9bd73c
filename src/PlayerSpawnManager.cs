/*
 * Kept across scene loads. Once network-spawned it listens for Unity scene loads; when the Lobby
 * scene loads, this client sends a server RPC with the local player name, and the server spawns
 * playerPrefab as the sender's player object and names it. SpawnAfterSceneLoaded, given a Lobby
 * scene, has the host spawn a player for each client id in clientsCompleted.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DungeonDelvers.Network;

public class PlayerSpawnManager : NetworkBehaviour
{
    [SerializeField]
    GameObject playerPrefab;

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public override void OnNetworkSpawn()
    {
        base.OnNetworkSpawn();
        SceneManager.sceneLoaded += OnSceneChanged;
    }

    private void OnSceneChanged(Scene scene, LoadSceneMode arg1)
    {
        Debug.Log("Scene Changed");
        if (scene.name.Equals("Lobby"))
        {
            ulong clientId = ApplicationController.Instance.clientId;
            string name = DungeonDelvers.Data.PlayerDataManager.Instance.LocalPlayerData.PlayerName;
            SpawnPlayerServerRpc(clientId, name);
        }
    }

    /// <summary>
    /// RequireOwnership = false lets any client call this, not only the owner of this object.
    /// </summary>
    [ServerRpc(RequireOwnership = false)]
    private void SpawnPlayerServerRpc(ulong clientId, string name, ServerRpcParams serverRpcParams = default)
    {
        //The spawned player always belongs to the client that sent the request
        clientId = serverRpcParams.Receive.SenderClientId;
        //Extra check to make sure only spawn when server has been activated
        var networkManager = NetworkManager;
        // Returns when there is no NetworkManager or it is not listening.
        if (networkManager == null || !networkManager.IsListening)
        {
            return;
        }

        if (IsServer || IsHost)
        {
            Debug.Log("Spawning character with id: " + clientId);
            GameObject player = Instantiate(playerPrefab);
            // The true argument makes the player object destroyed with its scene.
            player.GetComponent<NetworkObject>().SpawnAsPlayerObject(clientId, true);
            // The name is set on the server's instance after spawning.
            player.name = name;
        }
    }

    public override void OnNetworkDespawn()
    {
        base.OnNetworkDespawn();
        // Mirrors OnNetworkSpawn so scene loads stop reaching a despawned instance.
        SceneManager.sceneLoaded -= OnSceneChanged;
    }


    private void SpawnAfterSceneLoaded(string sceneName, LoadSceneMode loadSceneMode, List<ulong> clientsCompleted, List<ulong> clientsTimedOut)
    {
        Debug.Log("Scene Changed");
        if (!sceneName.Equals("Lobby"))
        {
            return;
        }
        if (IsHost)
        {
            foreach (ulong clientId in clientsCompleted)
            {
                Debug.Log("Spawning client: " + clientId);
                GameObject player = Instantiate(playerPrefab);
                player.GetComponent<NetworkObject>().SpawnAsPlayerObject(clientId, true);
            }
        }
    }
}
