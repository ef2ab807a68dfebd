/// <summary>
/// A named input command. Its conditions are alternatives: any one fully met issues the command.
/// </summary>
[System.Serializable]
public class ActionCommand {
	public string name;
	public CmdCondition[] condition;
}
