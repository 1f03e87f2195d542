namespace Drarivan
{
	/// <summary>
	/// Key of a dictionary node in a parsed response tree.
	/// </summary>
	public struct DicKey
	{
		public readonly string name;

		public DicKey(string name)
		{
			this.name = name;
		}
	}
}
