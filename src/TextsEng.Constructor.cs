public partial class TextsEng : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// The body is empty, so this constructor adds no setup itself.
    /// </summary>
    public TextsEng()
    {
    }
}
