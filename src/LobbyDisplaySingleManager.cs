/*
 * One lobby entry in the join list: SetCard fills in the name, difficulty text and player count
 * and keeps the Lobby, and the join button tries to enter that lobby.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using Steamworks.Data;
using TMPro;

public class LobbyDisplaySingleManager : MonoBehaviour
{
    [SerializeField] Button JoinLobbyButton;

    [SerializeField] TMP_Text LobbyName;
    [SerializeField] TMP_Text Difficulty;
    [SerializeField] TMP_Text PlayerCount;

    ulong lobbyID;
    //Used in joining
    public int maxPlayers;
    //Used in joining
    public Lobby lobby;

    public void SetCard(string lobbyName, ulong lobbyId, int difficulty, int players, int maxPlayers, Lobby lobby)
    {
        this.lobby = lobby;

        lobbyID = lobbyId;
        LobbyName.text = lobbyName;
        // Levels 1 to 4 get names; anything else, including the -1 that JoinLobbyManager gives for
        // a non-digit level, shows N/A.
        Difficulty.text = AnalyzeDifficulty(difficulty);

        // Shown as, for example, 2/4.
        PlayerCount.text = $"{players}/{maxPlayers}";
    }

    private string AnalyzeDifficulty(int number)
    {
        switch (number)
        {
            case 1:
                return "Easy";
            case 2:
                return "Medium";
            case 3:
                return "Hard";
            case 4:
                return "Legendary";
            default:
                return "N/A";
        }
    }

    public void Start()
    {
        JoinLobbyButton.onClick.AddListener(OnJoinLobbyClick);
    }

    private async void OnJoinLobbyClick()
    {
        // Only RoomEnter.Success hides this card; any other result only logs.
        if (await lobby.Join() == RoomEnter.Success)
        {
            gameObject.SetActive(false);
            Debug.Log("Successfully entered " + lobby.Owner.Name + "'s lobby");
        }
        else
        {
            Debug.Log("Could not join lobby from button");
        }
    }
}
