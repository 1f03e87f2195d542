/*
 * Error categories read from the type field of a reply; NONE (0) means there is no error.
 */
using System;
using System.Collections;

namespace Drarivan
{
	public enum ErrorType
	{
		NONE = 0,
		NON_CRITICAL = 1,
		WARNING = 2,
		CRITICAL = 3,
		SHORTAGE_GOLD = 4,
		FORCE_UPDATE = 5,
		UNKNOWN = 6,
		BANNED = 7,
	}
}
