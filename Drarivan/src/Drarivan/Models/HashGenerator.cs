/*
 * Makes random ids from a new GUID, as 32 hex digits or only the first four.
 */
using System;

namespace Drarivan.Models
{
	public class HashGenerator
	{
		public static HashGenerator defaultGenerator = new HashGenerator();

		public string Generate()
		{
			return Guid.NewGuid().ToString("N");
		}

		public string GenerateShort()
		{
			return Generate().Substring(0, 4);
		}
	}
}
