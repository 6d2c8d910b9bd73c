/*
 * On Awake, logs entry to the lobby scene and instantiates one local, non-networked copy of
 * playerPrefab.
 */
using Unity.Netcode;
using UnityEngine;

//Manages activity in the lobby scene
public class LobbySceneManager : MonoBehaviour
{
    [SerializeField]
    private GameObject playerPrefab;

    private void Awake()
    {
        Debug.Log("WELCOME TO THE LOBBY SCENE");
        SpawnCharacter();
    }

    private void SpawnCharacter()
    {
        Instantiate(playerPrefab);
    }
}
