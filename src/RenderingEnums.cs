/// <summary>
/// Shadowmap modes start from 0, and water quality runs from Low 0 to High 2.
/// </summary>
public enum LightShaftsShadowmapMode
{
	Dynamic,
	Static
}

public enum WaterQuality
{
	High = 2,
	Medium = 1,
	Low = 0
}
