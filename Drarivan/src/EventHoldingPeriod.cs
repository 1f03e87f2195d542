/// <summary>
/// Members count from 0, so NONE is the default value of an uninitialised field.
/// </summary>
public enum EventHoldingPeriod {
	NONE			,	// 未定義.
	CURRENT			,	// 開催期間中.
	FINISH			,	// 開催期間を過ぎた(終了済み).

}
