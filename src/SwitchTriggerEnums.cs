/// <summary>
/// Enums for switch-trigger style, change type and value comparison, each numbered from 0.
/// </summary>
public enum SwitchTriggerStyle
{
	Inverse,
	Activate,
	Deactivate
}

public enum SwitchTriggerType
{
	IncreaseUpTo,
	DecreaseUpTo,
	ForceValue
}

public enum SwitchValue
{
	GreaterOrEqual,
	LesserOrEqual,
	Equal,
	Different
}
