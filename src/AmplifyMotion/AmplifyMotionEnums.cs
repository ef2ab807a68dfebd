/*
 * Object-kind and quality enums, each numbered from 0 in declaration order.
 */
namespace AmplifyMotion
{
	public enum ObjectType
	{
		None,
		Solid,
		Skinned,
		Cloth,
		Particle
	}

	public enum Quality
	{
		Mobile,
		Standard,
		Standard_SM3,
		SoftEdge_SM3
	}
}
