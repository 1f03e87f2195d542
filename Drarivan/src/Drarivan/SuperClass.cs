/*
 * Attribute for classes only that records two Type values, enumType and nothingType, which can be
 * read through reflection.
 */
using System;

namespace Drarivan
{
[AttributeUsage(AttributeTargets.Class)]
public class SuperClass : System.Attribute
{
	public readonly Type enumType;
	public readonly Type nothingType;

	public SuperClass(Type enumType, Type nothingType)
	{
		this.enumType = enumType;
		this.nothingType = nothingType;
	}
}
}
