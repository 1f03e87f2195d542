/*
 * Interface whose implementers return a description string for a given Type.
 */
using System;
using System.Collections;

namespace Drarivan
{
	public interface IHasDescriptionWithTypeAttribute
	{
		string GetDescription(Type t);
	}
}
