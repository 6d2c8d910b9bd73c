/*
 * Keeps one controller that survives scene loads and records the local player's connection, host,
 * lobby and session flags. It loads the main menu once its first frame starts, and asks the Steam
 * network manager to disconnect when the application quits. Other networking code moves the flags
 * between states by calling HostCreated, SetClient and Disconnected.
 */
using Facepunch.Steamworks;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DungeonDelvers.Network
{
    public class ApplicationController : MonoBehaviour
    {
        /// <summary>
        /// Access this by ApplicationController.Instance
        /// </summary>
        public static ApplicationController Instance { get; private set; }

        public bool isConnected = false;
        public bool isHost = false;
        public bool inLobby = false;
        public bool inGameSession = false;
        public ulong clientId = 0;
        public ulong localSteamId = 0;

        private void Awake()
        {
            // The first instance becomes the singleton and persists across scene loads, while any
            // later copy destroys its whole GameObject.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }

            Application.quitting += OnApplicationQuit; 


        }



        private void OnApplicationQuit()
        {
            Debug.Log("Shutting Down");
            // Removing the handler from the static quitting event means it is not left attached
            // once quitting has started.
            Application.quitting -= OnApplicationQuit;
            SteamNetworkManager.Instance.Disconnect();

        }

        public void SetInLobby(bool value)
        {
            inLobby = value;
        }

        private void Start()
        {
            Debug.Log("Setup Complete: Loading MainMenu");
            SceneManager.LoadScene("MainMenu");
        }

        public void HostCreated()
        {
            isConnected = true;
            isHost = true;
        }

        public void SetClient()
        {
            isConnected = true;
            isHost = false;
        }

        /// <summary>
        /// Clears the host, connection and lobby flags, but leaves inGameSession, clientId and
        /// localSteamId as they were.
        /// </summary>
        public void Disconnected()
        {
            isHost = false;
            isConnected = false;
            SetInLobby(false);
        }
    }
}
