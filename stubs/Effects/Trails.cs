// Stand-ins for weapon trails: NcTrailTexture (FXMaker / NcEffect) and Xft.XWeaponTrail (X-WeaponTrail).
// Does: NcTrailTexture holds m_fTipSize; InitTrailObject starts a trail with the current tip size and
// OnDisable stops it (readable through internal members). XWeaponTrail stores the material given to
// SetMaterial. Doesn't: build meshes or draw anything.
using UnityEngine;

public class NcTrailTexture : MonoBehaviour
{
	public float m_fTipSize = 1f;

	internal bool TrailActive { get; private set; }
	internal float TrailTipSize { get; private set; }

	public void InitTrailObject()
	{
		TrailActive = true;
		TrailTipSize = m_fTipSize;
	}

	public void OnDisable()
	{
		TrailActive = false;
	}
}

namespace Xft
{
	public class XWeaponTrail : MonoBehaviour
	{
		internal Material Material { get; private set; }

		public void SetMaterial(Material material)
		{
			Material = material;
		}
	}
}
