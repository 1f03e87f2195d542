/*
 * Interface for types that expose a read-only description string.
 */
using System;
using System.Collections;

namespace Drarivan
{
	public interface IHasDescriptionAttribute
	{
		string description { get; }
	}
}
