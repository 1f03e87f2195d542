/// <summary>
/// Manager phases in declared order; COUNTDOWN here is 4, unlike BallTossGameState.
/// </summary>
public enum BallTossGameManagerState {
	NONE = 0,
	ACCEPTING_NEVER,
	ACCEPTING,
	WAIT_ALL_READY,
	COUNTDOWN,
	GAMING,
	RESULTING,
}
