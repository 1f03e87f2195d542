/// <summary>
/// Both values are negative so they cannot be taken for a real time amount.
/// </summary>
public enum ExtendTime {
	NONE    = -1,   //通常
	COMPLETE= -100, //即ゴール
}
