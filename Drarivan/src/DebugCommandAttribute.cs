/// <summary>
/// Marks a method as a debug command, giving its name and, through the three-argument constructor,
/// a description and a single alias that the command registry reads.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method)]
public class DebugCommandAttribute : System.Attribute {
	public DebugCommandAttribute(string command) {
		this.command = command;
	}

	public DebugCommandAttribute(string command, string description, string alias) {
		this.command = command;
		this.description = description;
		this.aliases = new string[] { alias };
	}
	public string command { get; set; }
	public string description { get; set; }
	public string[] aliases { get; set; }
}
