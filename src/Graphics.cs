/*
 * Shared static state for motion: which of three moving groups is active, defaulting to two, and a
 * direction and speed per group, each starting at zero.
 */
using UnityEngine.UI;
using UnityEngine;

public class Graphics : MonoBehaviour
{
    public enum moveHowMany { one, two, three };
    public static moveHowMany whichAreMoving = moveHowMany.two;

    public static float oneMovingCurrentDirection = 0;
    public static float twoMovingCurrentDirection = 0;
    public static float threeMovingCurrentDirection = 0;

    public static float oneMovingSpeed = 0;
    public static float twoMovingSpeed = 0;
    public static float threeMovingSpeed = 0;
}
