// Stand-ins for camera image effects: AntialiasingAsPostEffect with its AAMode (Unity 4 Standard
// Assets, Image Effects Pro) and PP_Wiggle, PP_Vignette, PP_SobelEdge (Aubergine post-process
// effects, global-namespace variant). Does: holds the values src sets (enabled comes from Behaviour).
// Doesn't: render anything; AAMode holds only the modes src uses.
using UnityEngine;

public enum AAMode
{
	FXAA2,
	FXAA3Console,
	FXAA1PresetA,
}

public class AntialiasingAsPostEffect : MonoBehaviour
{
	public AAMode mode = AAMode.FXAA3Console;
}

public class PP_Wiggle : MonoBehaviour
{
	public float amplitude;
}

public class PP_Vignette : MonoBehaviour
{
}

public class PP_SobelEdge : MonoBehaviour
{
}
