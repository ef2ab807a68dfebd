// Stand-in for the Amplify Motion camera effect (motion blur): AmplifyMotionEffectBase and
// AmplifyMotionEffect. Does: holds the settings src writes (enabled comes from Behaviour).
// Doesn't: render anything.
using UnityEngine;

public class AmplifyMotionEffectBase : MonoBehaviour
{
	public int QualitySteps = 1;
	public float MotionScale = 3f;
	public float MaxVelocity = 10f;
}

public class AmplifyMotionEffect : AmplifyMotionEffectBase
{
}
