/*
 * Interface for types that expose a Logger, which writes tagged Unity error messages.
 */
using System;
using System.Collections;

namespace Drarivan
{
	public interface IInstanceLogger
	{
		Logger logger { get; }
	}
}
