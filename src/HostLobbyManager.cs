/*
 * A lobby-creation form: clicks pick public or private and a difficulty of 1, 2 or 3 (Easy,
 * Medium, Hard), each choice enlarging its button 1.4 times and returning the others to unit
 * scale. Submit hands the typed name, the difficulty and the inverted privacy flag to
 * SteamNetworkManager, then asks it to start hosting. Button listeners are attached in OnEnable
 * and removed in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using DungeonDelvers.Network;
using TMPro;

public class HostLobbyManager : MonoBehaviour
{
    [SerializeField] TMP_InputField lobbyNameInput;

    [SerializeField] Button privateButton;
    [SerializeField] Button publicButton;

    [SerializeField] Button easyButton;
    [SerializeField] Button mediumButton;
    [SerializeField] Button hardButton;

    [SerializeField] Button submitButton;

    /// <summary>
    /// Deselected buttons are set back to this unit scale, while the chosen one is multiplied, so
    /// the layout assumes the buttons start at scale one.
    /// </summary>
    Vector3 origScale = Vector3.one;

    public bool isPrivate { get; private set; }
    public int difficultyLevel { get; private set; }

    
    void Awake()
    {
        //Easy Defaults
        isPrivate = true;
        // isPrivate was just forced to true so SetPublic's guard lets it run; it enlarges the
        // public button and leaves the lobby public.
        SetPublic();

        difficultyLevel = 0;
        // Level 0 matches no option, so SetEasy is not skipped and leaves difficultyLevel at 1
        // with the easy button enlarged.
        SetEasy();
    }

    private void OnEnable()
    {
        privateButton.onClick.AddListener(SetPrivate);
        publicButton.onClick.AddListener(SetPublic);

        easyButton.onClick.AddListener(SetEasy);
        mediumButton.onClick.AddListener(SetMedium);
        hardButton.onClick.AddListener(SetHard);

        submitButton.onClick.AddListener(SubmitLobby);
    }

    void OnDisable()
    {
        privateButton.onClick.RemoveListener(SetPrivate);
        publicButton.onClick.RemoveListener(SetPublic);

        easyButton.onClick.RemoveListener(SetEasy);
        mediumButton.onClick.RemoveListener(SetMedium);
        hardButton.onClick.RemoveListener(SetHard);

        submitButton.onClick.RemoveListener(SubmitLobby);
    }

    private void SubmitLobby()
    {
        Debug.Log("Submit Button Pressed");
        // The third argument is true for a public lobby; the preferences are stored before
        // InitiateHost runs.
        SteamNetworkManager.Instance.SetLobbyPreferences(lobbyNameInput.text, difficultyLevel, !isPrivate);
        SteamNetworkManager.Instance.InitiateHost();
    }

    private void SetPrivate()
    {
        // Clicking the already chosen option returns here; without this guard each click would
        // grow the button again (1.4, then 1.96).
        if (isPrivate) return;

        privateButton.transform.localScale *= 1.4f;
        publicButton.transform.localScale = origScale;
        isPrivate = true;
    }

    private void SetPublic()
    {
        if (!isPrivate) return;

        publicButton.transform.localScale *= 1.4f;
        privateButton.transform.localScale = origScale;
        isPrivate = false;
    }

    private void SetEasy()
    {
        if (difficultyLevel == 1) return;

        easyButton.transform.localScale *= 1.4f;
        mediumButton.transform.localScale = origScale;
        hardButton.transform.localScale = origScale;
        difficultyLevel = 1;
    }

    private void SetMedium()
    {
        if (difficultyLevel == 2) return;

        easyButton.transform.localScale = origScale;
        mediumButton.transform.localScale *= 1.4f;
        hardButton.transform.localScale = origScale;
        difficultyLevel = 2;
    }

    private void SetHard()
    {
        if (difficultyLevel == 3) return;

        easyButton.transform.localScale = origScale;
        mediumButton.transform.localScale = origScale;
        hardButton.transform.localScale *= 1.4f;
        difficultyLevel = 3;
    }
}
