using UnityEngine;

public partial class TextsEng : MonoBehaviour {
}
