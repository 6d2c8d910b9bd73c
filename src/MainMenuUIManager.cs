/*
 * Drives the main menu by keeping one of three panels visible and routing button clicks to panel
 * switches, a settings log message or quitting the application. Start hides the play and
 * host-lobby panels, shows the main options and attaches the click listeners, while OnDestroy
 * removes the play, quit and settings listeners.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUIManager : MonoBehaviour
{
    [SerializeField] GameObject MainMenuOptions;
    [SerializeField] GameObject PlayOptions;
    [SerializeField] GameObject HostLobbyOptions;

    [SerializeField] Button playButton;
    [SerializeField] Button settingsButton;
    [SerializeField] Button quitButton;


    [SerializeField] Button soloPlayButton;
    [SerializeField] Button hostLobbyButton;
    [SerializeField] Button joinLobbyButton;


    /// <summary>
    /// Start runs once before the first frame, so the menu always opens on the main options panel
    /// whatever panels were left active in the scene.
    /// </summary>
    private void Start()
    {
        HostLobbyOptions.SetActive(false);
        PlayOptions.SetActive(false);
        MainMenuOptions.SetActive(true);

        playButton.onClick.AddListener(OnPlayButtonClick);
        quitButton.onClick.AddListener(Quit);
        settingsButton.onClick.AddListener(OnSettingsButtonClick);

        hostLobbyButton.onClick.AddListener(OnHostLobbyClick);
    }

    /// <summary>
    /// Hides both other panels so only the host-lobby panel remains visible.
    /// </summary>
    private void OnHostLobbyClick()
    {
        MainMenuOptions.SetActive(false);
        PlayOptions.SetActive(false);
        HostLobbyOptions.SetActive(true);
    }

    private void OnSettingsButtonClick()
    {
        Debug.Log("Settings");
    }

    private void OnPlayButtonClick()
    {
        PlayOptions.SetActive(true);
        MainMenuOptions.SetActive(false);
    }

    private void OnDestroy()
    {
        playButton.onClick.RemoveListener(OnPlayButtonClick);
        quitButton.onClick.RemoveListener(Quit);
        settingsButton.onClick.RemoveListener(OnSettingsButtonClick);
    }

    /// <summary>
    /// Application.Quit does nothing inside the Unity editor and only closes a built player.
    /// </summary>
    void Quit()
    {
        Application.Quit();
    }
}
