public class TextsEsp : UnityEngine.MonoBehaviour
{
    // The Spanish words are not in the project, so each entry is its key.
    public static string[] esp = (string[])AllTexts.stringCode.Clone();
}
