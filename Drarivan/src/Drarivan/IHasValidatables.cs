/*
 * Interface exposing a sequence of IValidatable objects, each with its own Validate method.
 */
using System;
using System.Collections;

namespace Drarivan
{
	public interface IHasValidatables
	{
		System.Collections.Generic.IEnumerable<IValidatable> validatables { get; }
	}
}
