using System.Collections.Generic;
using Steamworks.Data;
using UnityEngine;
using System.Linq;
using TMPro;

/// <summary>
/// Fetches up to ten Steam lobbies and builds one card each, growing the container to fit.
/// </summary>
public class JoinLobbyManager : MonoBehaviour
{
    [SerializeField] GameObject lobbyDisplaySingle;
    [SerializeField] GameObject container;

    private List<GameObject> currentLobbyList = new List<GameObject>();

    //Query to find steam lobbies
    LobbyQuery lobbyQuery;
    //Script of the simple display panel
    LobbyDisplaySingleManager displayScript;
    //The size of the container before any lobbies were added
    Vector2 originalSizeDelta;
    //The new display instantiated for each container
    GameObject newDisplaySingle;
    //The container display constantly increments its size values based upon the number of lobbies we've found
    Vector2 containerSizeDelta;

    int difficulty;
    //Counts the queries started, so only the latest one builds cards
    int queryCount;

    private void Start()
    {
        containerSizeDelta = container.GetComponent<RectTransform>().sizeDelta;
        originalSizeDelta = containerSizeDelta;

        CreateCardsFromList();
    }

    //Clear the list and refresh more lobbies
    public void Refresh()
    {
        // Size restored before the old cards go, so new cards add to the baseline rather than to
        // stale heights.
        containerSizeDelta = originalSizeDelta;
        foreach (GameObject obj in currentLobbyList)
        {
            Destroy(obj);
        }

        container.GetComponent<RectTransform>().sizeDelta = containerSizeDelta;

        currentLobbyList.Clear();

        CreateCardsFromList();
    }

    /// <summary>
    /// Async void: the query finishes on later frames, so a query that a later Refresh overtook is
    /// dropped rather than adding a second batch.
    /// </summary>
    private async void CreateCardsFromList()
    {
        lobbyQuery.WithMaxResults(10);
        int query = ++queryCount;

        Lobby[] lobbies = await lobbyQuery.RequestAsync();
        if (query != queryCount)
        {
            return;
        }
        if (lobbies != null)
        {
            foreach (Lobby lobby in lobbies)
            {
                // Only the first character of "level" is read; a digit '0'-'9' becomes 0-9,
                // anything else or missing data becomes -1.
                difficulty = ASCIIToInt(lobby.GetData("level").ToIntArray().FirstOrDefault());

                newDisplaySingle = Instantiate(lobbyDisplaySingle, container.transform);
                displayScript = newDisplaySingle.GetComponent<LobbyDisplaySingleManager>();
                displayScript.SetCard(lobby.GetData("name"), lobby.Id, difficulty, lobby.MemberCount, lobby.MaxMembers, lobby);


                // Heights accumulate per card, e.g. ten 100-high cards add 1000.
                containerSizeDelta.y += newDisplaySingle.GetComponent<RectTransform>().sizeDelta.y;

                currentLobbyList.Add(newDisplaySingle);
            }
        }
        else
        {
            Debug.Log("No matching lobbies found.");
        }

        container.GetComponent<RectTransform>().sizeDelta = containerSizeDelta;
    }
    private int ASCIIToInt(int asciiValue)
    {
        // 48 through 57 are the ASCII codes of '0' through '9'.
        if (asciiValue >= 48 && asciiValue <= 57)
        {
            return asciiValue - 48;
        }
        else
        {
            return -1;
        }
    }


}
