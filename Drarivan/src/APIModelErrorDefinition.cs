/*
 * Decides whether an error code is expected for a model type: unregistered types never match, and
 * registered types accept ERR_UNKNOWN or whatever their own predicate accepts. IsHarmlessError
 * always returns false.
 */
using System;
using System.Collections.Generic;

public static class APIModelErrorDefinition
{
	private static Dictionary<Type, Predicate<ErrorCode>> errorDefinitionDictionary = new Dictionary<Type, Predicate<ErrorCode>>();

	public static bool IsKnownError(Type t, ErrorCode errorCode)
	{
		if (!errorDefinitionDictionary.ContainsKey(t))
		{
			return false;
		}
		// The shared check runs first, so the type's predicate is skipped for ERR_UNKNOWN.
		return CommonErrorDefinition(errorCode) || errorDefinitionDictionary[t](errorCode);
	}

	private static bool CommonErrorDefinition(ErrorCode errorCode)
	{
		switch (errorCode)
		{
			case ErrorCode.ERR_UNKNOWN:
			{
				return true;
			}
		}
		return false;
	}

	public static bool IsHarmlessError(ErrorCode errorCode)
	{
		return false;
	}
}
