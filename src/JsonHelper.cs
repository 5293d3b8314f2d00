using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DialogueList
{
    /// <summary>
    /// JsonUtility cannot parse a bare top-level array, so the file's root must be an object with a
    /// "Dialogue" array.
    /// </summary>
    public List<Dialogue> Dialogue = new List<Dialogue>();
    //Holds the list of dialogue from the Dialogue json
}

public class JsonHelper : MonoBehaviour
{
    public DialogueList DialoguesList = new DialogueList();

    void Start()
    {
        // Loads "Dialogue" from a Resources folder. If it is missing, the list stays empty.
        TextAsset myAsset = Resources.Load("Dialogue") as TextAsset;

        if (myAsset != null) {
            DialoguesList = JsonUtility.FromJson<DialogueList>(myAsset.text); //It takes the TextAsset as a string and puts in the DialogueList.
        } else {
             Debug.Log("Asset is null");
        }
    }
}
