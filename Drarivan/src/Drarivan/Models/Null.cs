/*
 * Empty model class with only a parameterless constructor and no members.
 */
using Drarivan;

namespace Drarivan.Models
{
	public class Null
	{
		public Null()
		{
		}
	}
}
