/*
 * Keeps one PlayerDataManager alive across scene loads and builds the local player's data from a
 * name stored in PlayerPrefs under the device's unique identifier, which SaveChangedName also
 * writes.
 */
namespace DungeonDelvers.Data
{
    using UnityEngine;

    public class PlayerDataManager : MonoBehaviour
    {
        public static PlayerDataManager Instance { get; private set; }
        public PlayerData LocalPlayerData { get; private set; }

        public void Awake()
        {
            if (Instance == null) { 
                Instance = this;
                DontDestroyOnLoad(Instance);
            }
            else
            {
                Destroy(gameObject);
            }
            
            GrabData();
        }

        private void GrabData()
        {
            // With no saved name, the fixed default string becomes the name.
            LocalPlayerData = new PlayerData(PlayerPrefs.GetString(SystemInfo.deviceUniqueIdentifier, "HelloWorld"));
        }

        public void SaveChangedName(string name)
        {
            PlayerPrefs.SetString(SystemInfo.deviceUniqueIdentifier, name);
            // The name is persisted even before any data is loaded.
            if (LocalPlayerData == null) return;
            LocalPlayerData.SetName(name);
        }
    }
}
