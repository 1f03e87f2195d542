/// <summary>
/// Four single-bit diagonal flags combine by bitwise OR into named groups; for example, LEFT_UP_SYM
/// is LEFT_UP | RIGHT_DOWN (0x0001 | 0x0008 = 0x0009), and ALL is 0x000F.
/// </summary>
public enum DIRECTION {
	NONE	= 0x0000,
	LEFT_UP = 0x0001,
	LEFT_DOWN	= 0x0002,
	RIGHT_UP	= 0x0004,
	RIGHT_DOWN	= 0x0008,
	LEFT_ALL	= LEFT_UP | LEFT_DOWN,
	UP_ALL	= LEFT_UP | RIGHT_UP,
	LEFT_UP_SYM = LEFT_UP | RIGHT_DOWN,
	RIGHT_UP_SYM = LEFT_DOWN | RIGHT_UP,
	DOWN_ALL	= LEFT_DOWN | RIGHT_DOWN,
	RIGHT_ALL = RIGHT_UP | RIGHT_DOWN,
	NON_LEFT_UP	= LEFT_DOWN | RIGHT_UP | RIGHT_DOWN,
	NON_LEFT_DOWN	= LEFT_UP | RIGHT_UP | RIGHT_DOWN,
	NON_RIGH_UP = LEFT_UP | LEFT_DOWN | RIGHT_DOWN,
	NON_RIGH_DOWN = LEFT_UP | LEFT_DOWN | RIGHT_UP,
	ALL = LEFT_UP | LEFT_DOWN | RIGHT_UP | RIGHT_DOWN,
}
