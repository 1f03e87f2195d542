/*
 * Lets a type supply a response object of its own through GetDummyResponse.
 */
using System;
using System.Collections;

namespace Drarivan
{
	public interface IHasDummyResponse
	{
		object GetDummyResponse();
	}
}
