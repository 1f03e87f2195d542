/// <summary>
/// Tells board order events apart, with zero for NORMAL and one for RASCAL.
/// </summary>
public enum BoardOrderEventType {
	NORMAL = 0,
	RASCAL = 1,
}
