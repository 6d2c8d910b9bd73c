using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using DungeonDelvers.Network;
using DungeonDelvers.Data;

//The in game chat display
public class LobbyChatManager : MonoBehaviour
{
    [SerializeField] TMP_InputField textImputField;
    [SerializeField] GameObject chatSingle;
    [SerializeField] GameObject chatContainer;
    [SerializeField] GameObject placeholder;

    //The amount of time a chat message last before despawn
    [SerializeField] int chatTimer;
    /// <summary>
    /// Serves both as the cap on shown messages and the repeat threshold for identical messages.
    /// </summary>
    [SerializeField] int maxChatCount;

    //Connection to networking
    NetworkChatManager chatManager;
    //Anti-Spam
    int spamCount;

    //Storing temporary local values
    string localPlayerName;
    /// <summary>
    /// Holds the last message shown, whoever sent it, and drives the repeat check.
    /// </summary>
    string lastMessageSent;

    //The placeholder text that disappears when adding new chat messages
    TMP_Text placeholderText;

    //The text list currently shown
    List<GameObject> textChatList = new List<GameObject>();

    //Does the player have control over the chat box
    bool isChatting = false;

    private void Awake()
    {
        placeholderText = placeholder.GetComponent<TMP_Text>();     //Find placeholder component

        chatManager = NetworkChatManager.Instance;              //Create instance to view publicly
        // Read once in Awake; later name changes do not reach outgoing messages.
        localPlayerName = PlayerDataManager.Instance.LocalPlayerData.PlayerName;

        ResetChat();

        //So this is the ack for a delegate... Definetly an event with a function in its list
        NetworkChatManager.OnChatMessageRecieved += OnChatMessageRecievedFromServer;
        //Listener for a chat event, specifically if our textis recieved
        textImputField.onSubmit.AddListener(OnLocalChatSubmitted);
        //Hitting the escape key to exit the chat box
        textImputField.onDeselect.AddListener(OnDeselected);

    }

    //Unhooks from the static chat event so a destroyed chat display gets no more messages
    private void OnDestroy()
    {
        NetworkChatManager.OnChatMessageRecieved -= OnChatMessageRecievedFromServer;
    }

    private void ResetChat()
    {
        textChatList.Clear();
        // Clears references only; existing chat cards are not destroyed.
        isChatting = false;
        lastMessageSent = string.Empty;
        spamCount = 0;
    }

    //Escape key pressed
    public void OnDeselected(string args)
    {
        if (isChatting)
        {
            Debug.Log("Deactivated Chat");
            textImputField.DeactivateInputField();
            textImputField.text = null;
            isChatting = false;
            placeholderText.enabled = true;
        }
    }

    private void Update()
    {
        // Slash opens the chat only when it is closed, so typing '/' in a message does not
        // retrigger.
        if (Input.GetKeyDown(KeyCode.Slash) && !isChatting)
        {
            ActivateChatting();
        }

        //This is valid... in case if you disable any changes
        if (Input.GetKeyDown(KeyCode.Backspace) && textImputField.text == string.Empty && isChatting || Input.GetKeyDown(KeyCode.Escape))
        {
            DeactivateChatting();
        }
    }

    //Function attached to delegate in network manager for communication between client and server
    private void OnChatMessageRecievedFromServer(string message)
    {

        //Anti Spam
        if (message.Equals(lastMessageSent))
        {
            // Identical consecutive messages count up; once the count reaches maxChatCount further
            // repeats are dropped until a different message arrives.
            spamCount++;
            if (spamCount >= maxChatCount)
            {
                Debug.Log("DONT SPAM THE CHAT");
                return;
            }
        }
        else
        {
            spamCount = 0;
        }

        AddChatCard(message);

        // Only stored when shown, so dropped repeats keep the count climbing.
        lastMessageSent = message;
    }

    public void DeactivateChatting()
    {
        if (isChatting)
        {
            // Clearing the selection fires onDeselect, where the field is emptied and the state
            // reset.
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
    public void ActivateChatting()
    {
        if (!isChatting)
        {
            textImputField.ActivateInputField();
            Debug.Log("Activated Chat");
            isChatting = true;
            placeholderText.enabled = false;
        }
    }

    //Method called once chat is recieved from client side
    private void OnLocalChatSubmitted(string chat)
    {
        if (!String.IsNullOrWhiteSpace(chat))
        {
            // Name is prefixed locally, so the receiving side shows whatever string the sender
            // built.
            chat = $"{localPlayerName}: {chat}";
            chatManager.SendMessageToServerRpc(chat);
        }
        DeactivateChatting();
    }

    private void AddChatCard(string chat)
    {
        //Add the chat to the view port
        try
        {
            GameObject singleChatDisplay = Instantiate(chatSingle, chatContainer.transform);
            singleChatDisplay.GetComponentInChildren<TMP_Text>().text = chat;

            textChatList.Add(singleChatDisplay);
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }

        // Only the oldest card is removed per message, keeping at most maxChatCount visible.
        if (textChatList.Count > maxChatCount)
        {
            Destroy(textChatList[0]);
            textChatList.RemoveAt(0);
        }
    }
}
