using System;

/// <summary>
/// Cipher of encrypted asset bundles. No bundle is loaded with a key (LoadCommand's cipherKey stays
/// null), and their contents are not decoded here.
/// </summary>
public static class AES
{
	public static byte[] Decrypt(byte[] data, string key)
	{
		throw new NotSupportedException("Encrypted asset bundles are not supported.");
	}
}
