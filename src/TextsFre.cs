public partial class TextsFre : UnityEngine.MonoBehaviour
{
    // The French words are not in the project, so each entry is its key.
    public static string[] fre = (string[])AllTexts.stringCode.Clone();

    /// <summary>
    /// Unity builds components itself; keep engine API calls out of constructors.
    /// </summary>
    public TextsFre()
    {
    }
}
