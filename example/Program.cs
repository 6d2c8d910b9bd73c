// The start: does the Unity player's part. It builds each scene's objects when the scene loads (the
// scenes themselves are not written), runs frames, and reads the player's commands on standard input.
using System;
using System.Linq;
using System.Reflection;
using DungeonDelvers.Data;
using DungeonDelvers.Network;
using Netcode.Transports.Facepunch;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Boot fills these templates once, under a root kept across loads. MainMenu and Lobby wire
    /// them into their components, so the Boot scene has to be built before either of those scenes,
    /// or they receive null.
    /// </summary>
    static GameObject playerPrefab, lobbyCardPrefab, consoleRowPrefab, chatRowPrefab, characterModelPrefab;

    /// <summary>
    /// The game advances only while a command runs, because frames run only in Begin and Command;
    /// between input lines the loop blocks in ReadLine and nothing moves.
    /// </summary>
    public static void Main(string[] args)
    {
        // The first argument names the starting scene unless it begins with "+". For example,
        // "Lobby" starts in Lobby, while no arguments or "+connect_lobby 5" start in Boot.
        Begin(args.Length > 0 && !args[0].StartsWith("+") ? args[0] : "Boot");
        string line;
        while ((line = Console.ReadLine()) != null) Command(line);
        // End of input is the window closing.
        Application.Quit();
    }

    public static void Begin(string scene)
    {
        // The handler is attached before the load request so it sees that load, and it stays
        // attached for every later load. Each loaded scene's name then picks which objects Build
        // creates.
        SceneManager.sceneLoaded += (s, mode) => Build(s.name);
        SceneManager.LoadScene(scene);
        // A requested load takes effect only inside a frame, so frames run here to load and build
        // the first scene before any command is read.
        Frames(5);
    }

    static void Frames(int n)
    {
        // A count of zero or less runs no frames.
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    public static void Command(string line)
    {
        // Splitting into at most three parts keeps the rest of the line, spaces included, as the
        // third word. For example, "type chat hello there" gives ["type", "chat", "hello there"].
        // Trimming first means a blank line gives [""].
        var w = line.Trim().Split(' ', 3);
        try
        {
            switch (w[0])
            {
                // Find gives null when nothing visible matches, and the null-conditional call then
                // does nothing.
                case "click": Find<Button>(w[1])?.onClick.Invoke(); break;
                case "type":
                    var field = Find<TMP_InputField>(w[1]);
                    if (field == null) break;
                    // A missing third word clears the field. The text is set before both events
                    // fire, so listeners that read the field see the new value.
                    field.text = w.Length > 2 ? w[2] : "";
                    // Submit fires before end-edit, and each receives the new text.
                    field.onSubmit.Invoke(field.text);
                    field.onEndEdit.Invoke(field.text);
                    break;
                case "select":
                    var dropdown = Find<TMP_Dropdown>(w[1]);
                    // The value is stored as given. A missing number raises
                    // IndexOutOfRangeException, and a non-number raises FormatException; the catch
                    // below handles both.
                    if (dropdown != null) dropdown.value = int.Parse(w[2]);
                    break;
                case "press":
                    // The key is held for exactly one frame and then released, so the key change
                    // is seen across one frame boundary. The five frames after the switch follow
                    // the release.
                    Engine.Key(Enum.Parse<KeyCode>(w[1]), true);
                    Engine.Frame();
                    Engine.Key(Enum.Parse<KeyCode>(w[1]), false);
                    break;
                // Hold and release split a press across commands, so a key can stay down through
                // any number of wait frames.
                case "hold": Engine.Key(Enum.Parse<KeyCode>(w[1]), true); break;
                case "release": Engine.Key(Enum.Parse<KeyCode>(w[1]), false); break;
                // Wait returns early, so it runs exactly its own count of frames and not the usual
                // five afterwards.
                case "wait": Frames(int.Parse(w[1])); return;
                // Every root is printed, and Show itself skips inactive ones. The ToList call
                // takes a copy of the roots before printing begins.
                case "show": Engine.roots.ToList().ForEach(g => Show(g, 0)); break;
                // Blank lines and unknown words return before any frames run, so they leave the
                // game where it was.
                case "": return;
                default: Console.WriteLine("Unknown command: " + w[0]); return;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
        {
            // Only bad keys, numbers or missing words are caught; any other exception propagates
            // out of Command. A caught failure still runs the five frames below.
            Console.WriteLine("Bad command: " + line);
        }
        // After each handled command, including a failed one, five frames run so listeners, scene
        // loads and callbacks settle before the next line is read.
        Frames(5);
    }

    static T Find<T>(string name) where T : Component
    {
        // This returns the first active-in-hierarchy object with that exact name that has a T.
        // Same-named objects without a T are passed over, and the search follows the order of
        // Engine.All().
        var found = Engine.All().Where(g => g.activeInHierarchy && g.name == name).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
        if (found == null) Console.WriteLine("Nothing visible is named " + name);
        return found;
    }

    // The screen: every visible object, indented under its parent.
    static void Show(GameObject g, int depth)
    {
        // An object switched off hides its whole subtree, because the children are never visited.
        if (!g.activeSelf) return;
        var line = new string(' ', depth * 2) + g.name;
        var text = g.GetComponent<TMP_Text>();
        // Text is shown only when its component is enabled, and " (red)" is added only for a
        // colour exactly equal to Color.red.
        if (text != null && text.enabled) line += ": " + text.text + (text.color.Equals(Color.red) ? " (red)" : "");
        var field = g.GetComponent<TMP_InputField>();
        if (field != null) line += " [" + field.text + "]";
        var dropdown = g.GetComponent<TMP_Dropdown>();
        if (dropdown != null) line += " = " + dropdown.value;
        var p = g.transform.position;
        // Only objects with a CharacterController print a position, to two decimals. For example,
        // a position of (1.5, 0, -2) prints as "at (1.50, 0.00, -2.00)".
        if (g.GetComponent<CharacterController>() != null) line += $" at ({p.x:0.00}, {p.y:0.00}, {p.z:0.00})";
        Console.WriteLine(line);
        // Each level adds two spaces of indent before the child's line.
        foreach (Transform child in g.transform) Show(child.gameObject, depth + 1);
    }

    static void Build(string scene)
    {
        // A scene name outside these four builds nothing.
        var roots = scene switch
        {
            "Boot" => Boot(),
            "MainMenu" => MainMenu(),
            "Lobby" => Lobby(),
            "DropdownSample" => DropdownSample(),
            _ => new GameObject[0],
        };
        // Only the roots are switched on. Their children were never switched off, so each whole
        // tree becomes active at once, after every field has been wired.
        foreach (var root in roots) root.SetActive(true);
    }

    static GameObject[] Boot()
    {
        // This root is kept across loads but is never returned, so it stays inactive. Its children
        // therefore never count as active in hierarchy, which keeps Find and StartHost's spawn
        // scan off the templates.
        var prefabs = Obj("Prefabs");
        Object.DontDestroyOnLoad(prefabs);
        playerPrefab = Obj("Player", prefabs);
        playerPrefab.AddComponent<NetworkObject>();
        playerPrefab.AddComponent<CharacterController>();
        // A mask value of 1 sets only bit 0, which is the first layer.
        Wire(playerPrefab.AddComponent<PlayerController>(), "groundLayerMask", (LayerMask)1);
        playerPrefab.AddComponent<PersistentPlayerManager>();
        lobbyCardPrefab = Obj("LobbyCard", prefabs);
        lobbyCardPrefab.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 100);
        Wire(lobbyCardPrefab.AddComponent<LobbyDisplaySingleManager>(), "JoinLobbyButton", Btn(lobbyCardPrefab, "JoinLobbyButton"),
            "LobbyName", Txt(lobbyCardPrefab, "LobbyName"), "Difficulty", Txt(lobbyCardPrefab, "Difficulty"), "PlayerCount", Txt(lobbyCardPrefab, "PlayerCount"));
        consoleRowPrefab = Obj("ConsoleRow", prefabs);
        Txt(consoleRowPrefab, "Text");
        chatRowPrefab = Obj("ChatRow", prefabs);
        Txt(chatRowPrefab, "Text");
        characterModelPrefab = Obj("CharacterModel", prefabs);

        var app = Obj("ApplicationController");
        app.AddComponent<ApplicationController>();
        var data = Obj("PlayerDataManager");
        data.AddComponent<PlayerDataManager>();
        var network = Obj("NetworkManager");
        network.AddComponent<NetworkManager>();
        // This transport's Awake initialises the Steam client, which reads any "+connect_lobby"
        // argument and queues its callbacks.
        network.AddComponent<FacepunchTransport>();
        network.AddComponent<SteamNetworkManager>();
        var spawner = Obj("PlayerSpawnManager");
        spawner.AddComponent<NetworkObject>();
        // The spawner has its own NetworkObject, so once active it is spawned when the host
        // starts.
        Wire(spawner.AddComponent<PlayerSpawnManager>(), "playerPrefab", playerPrefab);
        var console = Obj("Console");
        var hide = Btn(console, "hideConsoleManagerButton");
        Txt(hide.gameObject, "Label", "X");
        var rows = Obj("consoleDisplayContainer", console);
        // The row container is a child of consoleDisplayContainer, and the console keeps at most 8
        // rows.
        Wire(console.AddComponent<ConsoleUIManager>(), "consoleDisplaySingle", consoleRowPrefab, "container", Obj("container", rows).GetComponent<RectTransform>(),
            "maxConsoleInputs", 8, "clearListButton", Btn(console, "clearListButton"), "hideConsoleManagerButton", hide, "consoleDisplayContainer", rows);
        // The templates root is left out of this list, so it is not activated.
        return new[] { app, data, network, spawner, console };
    }

    static GameObject[] MainMenu()
    {
        var menu = Obj("MainMenuUIManager");
        var main = Obj("MainMenuOptions", menu);
        var play = Obj("PlayOptions", menu);
        var host = Obj("HostLobbyOptions", menu);
        // This button is kept in a variable because it serves twice: it is wired into the menu
        // manager and it also triggers the lobby list refresh below.
        var joinLobbyButton = Btn(play, "joinLobbyButton");
        Wire(menu.AddComponent<MainMenuUIManager>(), "MainMenuOptions", main, "PlayOptions", play, "HostLobbyOptions", host,
            "playButton", Btn(main, "playButton"), "settingsButton", Btn(main, "settingsButton"), "quitButton", Btn(main, "quitButton"),
            "soloPlayButton", Btn(play, "soloPlayButton"), "hostLobbyButton", Btn(play, "hostLobbyButton"), "joinLobbyButton", joinLobbyButton);
        var list = Obj("LobbyList", play);
        // Wire returns the component with its own type, so its public methods can be used as
        // listeners.
        var joinLobbyManager = Wire(list.AddComponent<JoinLobbyManager>(), "lobbyDisplaySingle", lobbyCardPrefab, "container", Obj("container", list));
        // Set in the scene's inspector.
        joinLobbyButton.onClick.AddListener(joinLobbyManager.Refresh);
        Wire(host.AddComponent<HostLobbyManager>(), "lobbyNameInput", Field(host, "lobbyNameInput"),
            "privateButton", Btn(host, "privateButton"), "publicButton", Btn(host, "publicButton"), "easyButton", Btn(host, "easyButton"),
            "mediumButton", Btn(host, "mediumButton"), "hardButton", Btn(host, "hardButton"), "submitButton", Btn(host, "submitButton"));

        var display = Obj("PlayerDisplayUIManager");
        var nameField = Field(display, "playerNameField");
        Wire(display.AddComponent<PlayerDisplayUIManager>(), "playerNameField", nameField,
            "nameDisplayPlaceholder", Txt(nameField.gameObject, "nameDisplayPlaceholder"), "nameDisplayInput", Txt(nameField.gameObject, "nameDisplayInput"));
        var events = Obj("EventSystem");
        // The EventSystem becomes the current one when it is enabled. Input fields that call
        // ActivateInputField need a current EventSystem.
        events.AddComponent<EventSystem>();
        return new[] { menu, display, events };
    }

    static GameObject[] Lobby()
    {
        var scene = Obj("LobbySceneManager");
        // The lobby's playerPrefab gets the CharacterModel template, not the networked Player
        // template.
        Wire(scene.AddComponent<LobbySceneManager>(), "playerPrefab", characterModelPrefab);
        var chat = Obj("NetworkChatManager");
        chat.AddComponent<NetworkObject>();
        chat.AddComponent<NetworkChatManager>();
        var lobbyChat = Obj("LobbyChatManager");
        var field = Field(lobbyChat, "textImputField");
        // The placeholder is passed as its GameObject rather than as the text component. The timer
        // is 10, and the chat holds at most 5 rows.
        Wire(lobbyChat.AddComponent<LobbyChatManager>(), "textImputField", field, "chatSingle", chatRowPrefab, "chatContainer", Obj("chatContainer", lobbyChat),
            "placeholder", Txt(field.gameObject, "placeholder", "Press / to chat").gameObject, "chatTimer", 10, "maxChatCount", 5);
        var events = Obj("EventSystem");
        events.AddComponent<EventSystem>();
        return new[] { scene, chat, lobbyChat, events };
    }

    static GameObject[] DropdownSample()
    {
        var sample = Obj("DropdownSample");
        var withPlaceholder = Obj("dropdownWithPlaceholder", sample).AddComponent<TMP_Dropdown>();
        // The value is set to -1 on the dropdown with a placeholder. The dropdown without one
        // keeps 0, the default int.
        withPlaceholder.value = -1;
        var script = Wire(sample.AddComponent<DropdownSample>(), "text", Txt(sample, "text"),
            "dropdownWithoutPlaceholder", Obj("dropdownWithoutPlaceholder", sample).AddComponent<TMP_Dropdown>(), "dropdownWithPlaceholder", withPlaceholder);
        // Set in the scene's inspector.
        Btn(sample, "button").onClick.AddListener(script.OnButtonClick);
        return new[] { sample };
    }

    // A scene's objects are built inactive, wired, then activated.
    static GameObject Obj(string name, GameObject parent = null)
    {
        var g = new GameObject(name);
        // Only a root is switched off; a child stays active itself and follows its root.
        if (parent == null) g.SetActive(false); else g.transform.SetParent(parent.transform);
        return g;
    }

    static Button Btn(GameObject parent, string name) => Obj(name, parent).AddComponent<Button>();

    static TMP_InputField Field(GameObject parent, string name) => Obj(name, parent).AddComponent<TMP_InputField>();

    static TMP_Text Txt(GameObject parent, string name, string text = "")
    {
        // A TextMeshProUGUI is added, but callers get it typed as TMP_Text.
        var t = Obj(name, parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    // Sets serialized fields by name, as a scene does.
    static T Wire<T>(T component, params object[] fields) where T : Component
    {
        // Arguments come in name–value pairs, and each name is looked up as an instance field of
        // T. An odd count makes fields[i + 1] throw IndexOutOfRangeException, and an unknown name
        // makes GetField return null, so SetValue fails with a NullReferenceException.
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        return component;
    }
}
