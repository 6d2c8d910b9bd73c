using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


//Manages the In game console
public class ConsoleUIManager : MonoBehaviour
{
    [SerializeField] private GameObject consoleDisplaySingle;
    [SerializeField] private RectTransform container;
    [SerializeField] private int maxConsoleInputs;
    [SerializeField] private Button clearListButton;
    [SerializeField] private Button hideConsoleManagerButton;
    [SerializeField] private GameObject consoleDisplayContainer;

    //Singleton
    public static ConsoleUIManager Instance { get; private set; }

    //Recorded the size of the container to make it larger with each console input
    private Vector2 containerSizeDelta;
    //Current height of container
    private float originalHeight;
    //The error messages to be removed when the container gets too large
    private GameObject displayToBeRemoved;
    //Is the current display text an error message (changing color to red) 
    private bool isError;
    //What the console will display
    private TMP_Text displayText;

    //Recordings of all the console message to facilitate clearing the list.
    private readonly List<GameObject> consoleInputs = new List<GameObject>();
    //Is the console currently active and visible
    private bool isActive = true;

    private void Awake()
    {
        //Singleton condition
        if (Instance == null)
        {
            // A duplicate destroys itself but still runs the rest of Awake, including subscribing
            // to logs.
            Instance = this;
        }
        else { Destroy(gameObject); }

        //Initialize initial container size at 0. the css is nearly 0 y size
        containerSizeDelta = container.sizeDelta;
        //Set the height of the displays 
        originalHeight = 75f;

        //Connection to delegate in Unity.Engine, recieves data from unity scripts and the hook functions
        Application.logMessageReceived += OnLogMessageRecieved;

        clearListButton.onClick.AddListener(OnClearListButtonClick);
        hideConsoleManagerButton.onClick.AddListener(OnSetShowOrHide);

        DontDestroyOnLoad(gameObject);
    }

    //Show or Hide the console
    private void OnSetShowOrHide()
    {
        if (!isActive)
        {
            isActive = true;
            consoleDisplayContainer.SetActive(true);
            hideConsoleManagerButton.GetComponentInChildren<TMP_Text>().text = "X";
        }
        else
        {
            isActive = false;
            consoleDisplayContainer.SetActive(false);
            hideConsoleManagerButton.GetComponentInChildren<TMP_Text>().text = "V";
        }
    }

    //Clear the list and reset the container, updating the graphic as well
    private void OnClearListButtonClick()
    {
        foreach (GameObject console in consoleInputs)
        {
            Destroy(console);
        }

        // Reset to zero, not the starting size captured in Awake.
        containerSizeDelta.y = 0;
        container.sizeDelta = containerSizeDelta;

        consoleInputs.Clear();
    }

    private void OnDisable()
    {
        Application.logMessageReceived -= OnLogMessageRecieved;
        clearListButton.onClick.RemoveListener(OnClearListButtonClick);
        hideConsoleManagerButton.onClick.RemoveListener(OnSetShowOrHide);
    }

    /// <summary>
    /// For each log message Generate a new console message box and add it to the list 
    /// </summary>
    /// <param name="condition">As far as I can tell this is the log message</param>
    /// <param name="stackTrace">As far as I can tell this is the stace rece for the messsage</param>
    /// <param name="type">The calssification of the log message (warning, message, error)</param>
    private void OnLogMessageRecieved(string condition, string stackTrace, LogType type)
    {
        // Assert and Warning show white; only Error and Exception turn red.
        isError = type == LogType.Error || type == LogType.Exception;

        GameObject newDisplay = Instantiate(consoleDisplaySingle, container.transform);

        displayText = newDisplay.GetComponentInChildren<TMP_Text>();
        if (displayText == null)
        {
            // A row prefab without a text child is discarded and does not count toward the limit.
            Destroy(newDisplay);
            return;
        }

        //The actual console text display
        displayText.text = condition;
        //Our cool trick. errors are red, everything else is white
        displayText.color = isError ? Color.red : Color.white;

        //Add it to the collection of displayed inputs
        consoleInputs.Add(newDisplay);
        containerSizeDelta.y += originalHeight;

        //If we have too many msgs we need to destroy the oldest one. Because it is a list object I used fifo style
        if (consoleInputs.Count > maxConsoleInputs)
        {
            displayToBeRemoved = consoleInputs[0];
            consoleInputs.RemoveAt(0);
            Destroy(displayToBeRemoved);

            containerSizeDelta.y -= originalHeight;
        }

        //Final Change
        container.sizeDelta = containerSizeDelta;
    }
}
