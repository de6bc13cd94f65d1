/*
 * Keeps a list of other players' usernames and writes it into a TextMeshPro text every frame, as a
 * count header followed by one name per line. Names are stored with a trailing newline, so callers
 * pass the bare username to add or remove. Each change also drops empty entries.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class InGameUI : MonoBehaviour
{
    public GameObject frogList;
    public GameObject GameStatusObject;

    private List<string> frogStringList = new List<string>();
    
    private ServerConnect GameStatusScript;
    private TextMeshProUGUI frogListText;
    private string listString;
    
    void Start(){
        frogListText = frogList.GetComponent<TextMeshProUGUI>();
        GameStatusScript = GameStatusObject.GetComponent<ServerConnect>();
    }

    void Update(){
        ListToString();
        frogListText.text = listString;
    }

    void ListToString(){
        // With two names stored, the text reads "2 Other Frogs in the Pond:" and then each name on
        // its own line.
        listString = frogStringList.Count + " Other Frogs in the Pond: \n";
        for(int i = 0 ; i < frogStringList.Count ; i++){
            listString += frogStringList[i];
        }
    }

    void checkForEmptyString(){
        for(int i = 0 ; i < frogStringList.Count ; i++){
            if(frogStringList[i] == ""){
                frogStringList.Remove(frogStringList[i]);
            }
        }
    }

    public void AddPlayerToUIList(string username){
        frogStringList.Add(username + "\n");
        checkForEmptyString();
    }

    public void RemovePlayerFromUIList(string username){
        for(int i = 0 ; i < frogStringList.Count ; i++){
            // Only the first matching entry is removed, so a username that was added twice leaves
            // one copy behind.
            if(username + "\n" == frogStringList[i]){
                frogStringList.Remove(frogStringList[i]);
                break;
            }
        }
        checkForEmptyString();
    }

}
