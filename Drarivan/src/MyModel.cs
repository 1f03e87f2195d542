using System;

/// <summary>
/// The player's own user id and ruby balance (gold), nested in many replies.
/// </summary>
[Serializable]
public class MyModel
{
	public int id;
	public int gold;
}
