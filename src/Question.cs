/// <summary>
/// One entry of Dialog.Questions; nothing reads its content yet.
/// </summary>
[System.Serializable]
public class Question
{
}
