/*
 * Asset holding an ordered list of dialogue lines, each with a speaker name and text.
 */
using UnityEngine;

[System.Serializable]
public class DialogueLine
{
    public string characterName;
    public string dialogueText;
}

[CreateAssetMenu(fileName = "New Dialogue", menuName = "Dialogue")]
public class DialogueObject : ScriptableObject
{
    public DialogueLine[] dialogue; 
}
