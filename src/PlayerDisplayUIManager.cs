/*
 * Shows the saved local player name as the input field's placeholder and passes each finished edit
 * to PlayerDataManager for saving.
 */
using TMPro;
using UnityEngine;
using DungeonDelvers.Data;

public class PlayerDisplayUIManager : MonoBehaviour
{
    [SerializeField] TMP_InputField playerNameField;
    [SerializeField] TMP_Text nameDisplayPlaceholder;
    [SerializeField] TMP_Text nameDisplayInput;

    string localPlayerName;

    /// <summary>
    /// Reads the name from the PlayerDataManager singleton during Awake, so that instance must
    /// already exist.
    /// </summary>
    private void Awake()
    {
        localPlayerName = PlayerDataManager.Instance.LocalPlayerData.PlayerName;  
        nameDisplayPlaceholder.text = localPlayerName;
        playerNameField.onEndEdit.AddListener(OnNameChanged);
    }

    /// <summary>
    /// An empty name is still saved; only the log line is skipped.
    /// </summary>
    private void OnNameChanged(string name)
    {
        if (name != string.Empty) { Debug.Log("Saving new name: " + name); }
        PlayerDataManager.Instance.SaveChangedName(name);
    }
}
