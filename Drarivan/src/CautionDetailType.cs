/// <summary>
/// Numbers caution kinds in order from SHORTAGE_AX at zero, so SHORTAGE_SCOOP_STAR is eleven.
/// </summary>
public enum CautionDetailType
{
	SHORTAGE_AX = 0,
	SHORTAGE_PICKAX,
	SHORTAGE_SCOOP,
	SHORTAGE_SCOOP_GOOD,
	SHORTAGE_SCOOP_BEST,
	BUY_COIN,
	SKIPTIME,
	SKIPTIME_SINGLE,
	SHORTAGE,
	SHORTAGE_REPAIR,
	EXTEND,
	SHORTAGE_SCOOP_STAR,
}
