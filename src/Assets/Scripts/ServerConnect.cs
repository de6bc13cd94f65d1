using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Quobject.SocketIoClientDotNet.Client;
using System.Linq;
using System.Globalization;

[System.Serializable]
public class OnlinePlayerInfo
{
    public string username;
    public string uid;
    public string position;
}

[System.Serializable]
public class PlayerInfo
{
    public string username;
    public string position;
}

[System.Serializable]
public class OnlinePlayerArray
{
    public OnlinePlayerInfo[] list;
}

[System.Serializable]
public class TongueLick
{
    public string uid;
    public bool lick;
}

[System.Serializable]
public class PlayerChatMessage
{
    public string uid;
    public string message;
    public string position;
    public string username;
}

public class ServerConnect : MonoBehaviour
{
    private PlayerInfo playerInfo = new PlayerInfo();

    private Socket socket;

    // address of the pond server
    public string serverUrl = "http://pond-server.example";

    private List<OnlinePlayerInfo> spawnBuffer = new List<OnlinePlayerInfo>();
    private List<OnlinePlayerInfo> destroyBuffer = new List<OnlinePlayerInfo>();
    private List<OnlinePlayerInfo> positionUpdateBuffer = new List<OnlinePlayerInfo>();

    public List<OnlinePlayerInfo> onlinePlayerList = new List<OnlinePlayerInfo>();

    private List<PlayerChatMessage> chatMessageBuffer = new List<PlayerChatMessage>();

    private List<TongueLick> tongueLickBuffer = new List<TongueLick>();

    // the socket's handlers fill the buffers on the client's thread while Update empties them
    private readonly object bufferLock = new object();

    private OnlinePlayerArray onlinePlayerArray = new OnlinePlayerArray();
    private OnlinePlayerInfo onlinePlayerInfo = new OnlinePlayerInfo();

    // reference to prefab of friend player (ToadPrefab)
    public GameObject frogLabelObject;
    public GameObject onlinePlayerPrefab;
    private GameObject onlinePlayer;
    private GameObject onlinePlayerToRemove;

    // script reference
    public GameObject player;

    //player Canvas object
    public GameObject chatCanvas;
    public GameObject gameUICanvas;

    public GameObject connectionIssueObject;
    public GameObject ReconnectingObject;

    public GameObject pointerObject;

    // cache that stores the instantiated online player object
    private GameObject spawnedObject;

    //script references
    private InGameUI gameUIScript;
    private Player PlayerScript;
    private MessagePointer MessagePointer;
    private OnlinePlayer OnlinePlayerScript;
    private Tongue TongueScript;

    /// <summary>
    /// Parses the "(x, y)" text form that Vector2.ToString produces, using invariant culture, e.g.
    /// "(1.50, -2.00)" becomes x "1.50" and y " -2.00" (leading space is allowed). A string without
    /// both parentheses and a comma throws.
    /// </summary>
    private Vector2 StringToVector2(string stringPosition)
    {
        string[] commaSplit = stringPosition.Split(','); // split the string at the comma
        string xValue = commaSplit[0].Split('(')[1];
        string yValue = commaSplit[1].Split(')')[0];

        return new Vector2(float.Parse(xValue, CultureInfo.InvariantCulture), float.Parse(yValue, CultureInfo.InvariantCulture));
    }

    void Start()
    {
        connectSuccess = 0;
        gameUIScript = gameUICanvas.GetComponent<InGameUI>();
        MessagePointer = pointerObject.GetComponent<MessagePointer>();
    }

    private GameObject onlinePlayerCheck;

    private int connectSuccess;

    private int connectionIssue;    //0 = success  1 = reconnecting   2 = failed

    /// <summary>
    /// Only the first call builds a socket, and later calls do nothing while it exists. The
    /// playerInfo passed here is the object that "player-join" serializes on every connect and
    /// reconnect, so it sends the username and position current at that moment.
    /// </summary>
    private void Connect(PlayerInfo playerInfo)
    {
        if (socket == null)
            {
            socket = IO.Socket(serverUrl);
            // This is captured by the handlers below, so it lasts across reconnects of this one
            // socket.
            bool handlersRegistered = false;

            // Executed on a successful client connection
            socket.On(Socket.EVENT_CONNECT, () =>
            {
                connectSuccess = 1;
                Debug.Log("connection");

                // This shows the reconnecting state until a server event sets it back to 0. The
                // lick and remove handlers never clear it.
                connectionIssue = 1;

                // Tranfers the PlayerInfo object into a JSON string
                string jsonData = JsonUtility.ToJson(playerInfo);

                // trigger the playerJoin event
                socket.Emit("player-join", jsonData);

                // the socket keeps its handlers when it reconnects, so they are registered once
                if (handlersRegistered) return;
                handlersRegistered = true;

                // registering an event to be called when the server sends a list of all the online players
                socket.On("player-list", (data) =>
                {
                    connectionIssue = 0;
                    Debug.Log("Received List");

                    // data is the list of currently online players (received from server)
                    // parsing the json object into the onlinePlayerArray datastructure

                    onlinePlayerArray = JsonUtility.FromJson<OnlinePlayerArray>(data.ToString());
                    Debug.Log(onlinePlayerArray.list[0].username);

                    lock (bufferLock)
                    {
                        // The same object goes into both lists, so a later position change in
                        // onlinePlayerList is also seen through the spawn entry.
                        for (int i = 0; i < onlinePlayerArray.list.Length; i++)
                        {
                            spawnBuffer.Add(onlinePlayerArray.list[i]);
                            onlinePlayerList.Add(onlinePlayerArray.list[i]);
                        }
                    }
                });

                // registering an event to be called when a new player joins the server
                socket.On("new-player", (data) =>
                {
                    connectionIssue = 0;

                    // Deserialization (string 'data' -> object or struct)
                    onlinePlayerInfo = JsonUtility.FromJson<OnlinePlayerInfo>(data.ToString());
                    Debug.Log(onlinePlayerInfo.username);

                    lock (bufferLock)
                    {
                        spawnBuffer.Add(onlinePlayerInfo);
                        onlinePlayerList.Add(onlinePlayerInfo);
                    }

                    Debug.Log("A new player has joined the server!");
                });

                // registering an event to be called when the server tells us that someone has moved
                socket.On("broadcast-move", (data) =>
                {
                    connectionIssue = 0;

                    OnlinePlayerInfo playerData = JsonUtility.FromJson<OnlinePlayerInfo>(data.ToString());    // this will be the player's updated position

                    lock (bufferLock)
                    {
                        // Every entry with a matching uid is updated and queued. A uid listed
                        // twice gets two updates.
                        for (int i = 0; i < onlinePlayerList.Count; i++)
                        {
                            if(onlinePlayerList[i].uid == playerData.uid)
                            {
                                onlinePlayerList[i].position = playerData.position; // update the private list
                                positionUpdateBuffer.Add(onlinePlayerList[i]);  // this will be checked by the update function, so it can update it in the spawned game
                            }
                        }
                    }
                });

                // registering an event to be called when the server tells us that a new chat message has been received
                socket.On("new-chat-message", (message) =>
                {
                    connectionIssue = 0;
                    PlayerChatMessage playerChatMessage = JsonUtility.FromJson<PlayerChatMessage>(message.ToString());

                    lock (bufferLock)
                    {
                        chatMessageBuffer.Add(playerChatMessage);   // this will be checked by the update function, so it can display the message on the server
                    }
                });


                // registering an event to be called when the server tells us that a player has attempted to lick
                socket.On("broadcast-lick", (data) =>
                {
                    Debug.Log("received broadcast");

                    TongueLick playerLick = JsonUtility.FromJson<TongueLick>(data.ToString());

                    lock (bufferLock)
                    {
                        tongueLickBuffer.Add(playerLick);   // this will be checked by the update function, so it can display the tongue lick on the server
                    }
                });


                // registering an event to be called when a player leaves the server
                // this will cause the client to destroy the player from the online pond
                socket.On("remove-online-player", (data) => {

                    onlinePlayerInfo = JsonUtility.FromJson<OnlinePlayerInfo>(data.ToString());
                    Debug.Log(onlinePlayerInfo.username + " has left the pond! :'(" );

                    lock (bufferLock)
                    {
                        for (int i = 0; i < onlinePlayerList.Count; i++)
                        {
                            if (onlinePlayerList[i].uid == onlinePlayerInfo.uid)
                            {
                                onlinePlayerList.Remove(onlinePlayerList[i]); // remove from online player list
                                // The received info is queued rather than the list entry. Update
                                // uses its uid to find the object and its username for the menu
                                // list.
                                destroyBuffer.Add(onlinePlayerInfo);    // this will be checked by the update function, so it can destroy the player with that corresponding uid
                            }
                        }
                    }
                });
            });

            // attempted connection failed
            socket.On(Socket.EVENT_CONNECT_ERROR, (data) =>
            {
                Debug.Log("Error - Connection failed!!");

                connectionIssue = 2;
                connectSuccess = 0;
            });
        }
    }

    void Update()
    {
        PlayerScript = player.GetComponent<Player>();
        // The position is kept as text so updatePlayerPosition can send it unchanged and other
        // clients can read it back with StringToVector2.
        playerInfo.position = PlayerScript.getPosition().ToString();

        // The whole drain runs under the lock, so socket handlers wait while a frame is processed.
        // Spawn, lick, destroy and chat handle at most one entry per frame, while position updates
        // are all applied.
        lock (bufferLock)
        {
            if (spawnBuffer.Count > 0 & socket != null)
            {
                // check to see if the player already exists before spawning
                onlinePlayerCheck = GameObject.Find(spawnBuffer[0].uid);
                Debug.Log(onlinePlayerCheck);

                // if the object is null, the player hasn't been added yet
                if (onlinePlayerCheck == null)
                {
                    spawnedObject = Instantiate(onlinePlayerPrefab);  // spawn the new player
                    Vector2 spawnLocation = StringToVector2(spawnBuffer[0].position);

                    spawnedObject.name = spawnBuffer[0].uid;    // so I can find the object later in my switchboard system
                    OnlinePlayerScript = spawnedObject.GetComponent<OnlinePlayer>();    // turns the gameobject into a script
                    OnlinePlayerScript.username = spawnBuffer[0].username;
                    OnlinePlayerScript.uid = spawnBuffer[0].uid;
                    OnlinePlayerScript.position = spawnLocation;

                    gameUIScript.AddPlayerToUIList(spawnBuffer[0].username);    // add this player to the online players list on the menu UI

                    // remove from buffer after spawning it
                    spawnBuffer.RemoveAt(0);
                }
                // otherwise, remove it form the buffer (this stops the server from breaking when duplicates are received)
                else
                {
                    Debug.Log("Duplicate frog tried to spawn, removing from buffer");
                    spawnBuffer.RemoveAt(0);
                }
            }

            // This loop drains the whole buffer. When one player moved several times, the last
            // queued position wins this frame.
            while (positionUpdateBuffer.Count > 0 & socket != null)    // this checks to see if the update buffer has anything in it, if it does, we need to update the player position
            {
                Vector2 updateLocation = StringToVector2(positionUpdateBuffer[0].position);

                onlinePlayer = GameObject.Find(positionUpdateBuffer[0].uid);
                if (onlinePlayer == null)
                {
                    positionUpdateBuffer.RemoveAt(0);
                }
                else
                {
                    OnlinePlayerScript = onlinePlayer.GetComponent<OnlinePlayer>();
                    OnlinePlayerScript.position = updateLocation;

                    positionUpdateBuffer.RemoveAt(0);
                }
            }

            if (tongueLickBuffer.Count > 0 & socket != null)    // check to see if any tongue licks are in the queue
            {
                // find the object and check that it exists
                onlinePlayer = GameObject.Find(tongueLickBuffer[0].uid);
                if (onlinePlayer == null)
                {
                    tongueLickBuffer.RemoveAt(0);
                }
            
                else
                {
                    // grab the corresponding OnlinePlayer script
                    OnlinePlayerScript = onlinePlayer.GetComponent<OnlinePlayer>();
                    OnlinePlayerScript.triggerTongue();

                    // remove it from the buffer
                    tongueLickBuffer.RemoveAt(0);
                }
            }

            // The UI entry is removed by username even when no object with that uid is found.
            if (destroyBuffer.Count > 0 & socket != null)    // check to see if any players are waiting to be removed
            {
                // find the object and destroy it
                onlinePlayerToRemove = GameObject.Find(destroyBuffer[0].uid);
                gameUIScript.RemovePlayerFromUIList(destroyBuffer[0].username);

                Destroy(onlinePlayerToRemove);

                // remove it from the buffer
                destroyBuffer.RemoveAt(0);
            }

            if (chatMessageBuffer.Count > 0 & socket != null)   // if the chat buffer contains a message, update the target object
            {
                // find the object on the server that the chat message belongs to
                onlinePlayer = GameObject.Find(chatMessageBuffer[0].uid);

                // if the player has left, remove the message from the chatMessageBuffer
                if (onlinePlayer == null)
                {
                    chatMessageBuffer.RemoveAt(0);
                }

                else
                {
                    // get the script
                    OnlinePlayerScript = onlinePlayer.GetComponent<OnlinePlayer>();

                    OnlinePlayerScript.chatMessage = chatMessageBuffer[0].message;
                    OnlinePlayerScript.showNewMessage();

                    // point the user to the origins of this message
                    Vector2 messagePosition = StringToVector2(chatMessageBuffer[0].position);
                    MessagePointer.pointToPlayer(messagePosition, chatMessageBuffer[0].username);
                    // remove it from the buffer
                    chatMessageBuffer.RemoveAt(0);
                }
            }
        }

        // 0 hides both banners, 1 shows "reconnecting", and 2 shows the connection failure. Any
        // other value leaves them unchanged.
        if (connectionIssue == 0)
        {

            connectionIssueObject.SetActive(false);
            ReconnectingObject.SetActive(false);

        }
        else if (connectionIssue == 1)
        {
            ReconnectingObject.SetActive(true);
            connectionIssueObject.SetActive(false);
        }
        else if (connectionIssue == 2)
        {
            ReconnectingObject.SetActive(false);
            connectionIssueObject.SetActive(true);
        }
    }

    /// <summary>
    /// This sends the position captured in the most recent Update, not a fresh read of the player.
    /// </summary>
    public void updatePlayerPosition()
    {
        if (socket != null)
        {
            // emit the player's updated position so it can be broadcast
            socket.Emit("update-player-position", playerInfo.position);
        }
    }

    public void sendMessage(string chatText)
    {
        if (socket != null)
        {
            socket.Emit("player-message", chatText);
        }
    }

    public void emitTongue()
    {
        if (socket != null)
        {
            socket.Emit("tongue-lick");
        }
    }

    /// <summary>
    /// This returns 1 once connected and 0 before connecting or after a connect error.
    /// </summary>
    public int connectionStatus()
    {
        return connectSuccess;
    }

    /// <summary>
    /// The label and username change on every call, but only the first call opens a connection.
    /// </summary>
    public void createPlayer(string name)
    {

        frogLabelObject.GetComponent<TextMeshProUGUI>().SetText(name);
        playerInfo.username = name;

        chatCanvas.SetActive(true);

        // creates a new socket connection and states that the player has joined
        Connect(playerInfo);
    }

    public void QuitGame()
    {
        if (socket != null)
        {
            // tell the server the player is leaving, then close the connection
            socket.Emit("player-disconnect");
            socket.Disconnect();
            // Setting this to null lets OnDestroy skip a second "player-disconnect". It also stops
            // Update from processing the buffers.
            socket = null;
        }

        Application.Quit();
    }


    private void OnDestroy()
    {
        if (socket != null)
        {
            // tell the server the player is leaving, then close the connection
            socket.Emit("player-disconnect");
            socket.Disconnect();
            socket = null;
        }
    }
}
