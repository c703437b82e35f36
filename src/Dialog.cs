/*
 * Holds one conversation as an editable asset: free chat lines, greeting, opening lines, questions
 * and closing lines.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Dialog", menuName = "Ultraverse/Dialog")]
public class Dialog : ScriptableObject
{
    [TextArea(1, 3)] public string[] ChatSentences;

    [TextArea(1, 3)] public string[] Greeting;

    [TextArea(1, 3)] public string[] Starting;
    public Question[] Questions;

    [TextArea(1, 3)] public string[] Ending;
}
