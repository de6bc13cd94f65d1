using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class StartGame : MonoBehaviour
{
    public GameObject onlineGameStatus;
    public GameObject userInput;
    public GameObject StartMenuCamera;
    public GameObject GameCamera;
    public GameObject StartMenuCanvas;
    public GameObject StartObject;

    private ServerConnect GameStatusScript;
    private TMP_InputField InputTextField;

    // status for the 'Start' button on the main menu
    private Button StartButton;
    private int connectSuccess;

    // Start is called before the first frame update
    void Start()
    {
        // grab references to important objects and scripts
        GameStatusScript = onlineGameStatus.GetComponent<ServerConnect>();
        InputTextField = userInput.GetComponent<TMP_InputField>();
        StartButton = StartObject.GetComponent<Button>();
        StartButton.onClick.AddListener(TaskOnClick);
        InputTextField.ActivateInputField();

        connectSuccess = 0; // no connection success

        StartCoroutine(WaitForConnection());
    }

    /// <summary>
    /// This waits for the polled status in Update, so the menu also closes on its own once a
    /// connection succeeds.
    /// </summary>
    private IEnumerator WaitForConnection()
    {
        yield return new WaitUntil(() => connectSuccess > 0);

        StartMenuCamera.SetActive(false);
        GameCamera.SetActive(true);
        StartMenuCanvas.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

        // GetKeyUp fires once per key release. Both this and the button can call createPlayer, and
        // repeat calls do not open another socket.
        if (InputTextField.text != "" && Input.GetKeyUp(KeyCode.Return))
        {
            GameStatusScript.createPlayer(InputTextField.text);

            StartMenuCamera.SetActive(false);
            GameCamera.SetActive(true);
            StartMenuCanvas.SetActive(false);
        }

        connectSuccess = GameStatusScript.connectionStatus();
    }

    void TaskOnClick()
    {
        // creates a new player in the server
        if(InputTextField.text.Length > 0)
        {
            GameStatusScript.createPlayer(InputTextField.text);

            StartMenuCamera.SetActive(false);
            GameCamera.SetActive(true);
            StartMenuCanvas.SetActive(false);
        }
    }
}
