/// <summary>
/// Per-player phases from zero; COUNTDOWN is 3, so values differ from the manager's.
/// </summary>
public enum BallTossGameState {
	NONE = 0,
	NOT_ENTRY,
	WAIT_READY,
	COUNTDOWN,
	GAMING,
	RESULTING,
}
