using UnityEngine;
using Unity.Netcode;

/// <summary>
/// Keeps the local player's Steam object alive across scene loads.
/// </summary>
public class PersistentPlayerManager : MonoBehaviour
{

    private void Start()
    {
        //Name player object for proper identification
        gameObject.name = "SteamPlayer:" + NetworkManager.Singleton.LocalClientId;
        DontDestroyOnLoad(gameObject);
    }

}
