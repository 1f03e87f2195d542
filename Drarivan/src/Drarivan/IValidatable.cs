/*
 * Interface with a single Validate method that takes no arguments and returns nothing.
 */
using System;
using System.Collections;

namespace Drarivan
{
	public interface IValidatable
	{
		void Validate();
	}
}
