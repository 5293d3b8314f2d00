using UnityEngine;
using TMPro;

/// <summary>
/// JsonUtility matches these field names to the JSON keys, so renaming them breaks loading.
/// </summary>
[System.Serializable]
public class Dialogue //So the Json can find the strings
{
    public string Speaker;
    public string Message;
}

/// <summary>
/// Holds the text fields for the speaker name and the message.
/// </summary>
public class DialogueJank : MonoBehaviour
{
    public TextMeshProUGUI speakerUguu;
    public TextMeshProUGUI messageUguu;
}
