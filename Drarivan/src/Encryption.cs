/*
 * Encrypts strings with Rijndael in CBC mode, using PKCS7 padding and a 256-bit key and block, and
 * returns Base64; DecryptRJ256 reverses this. The key and IV are the UTF-8 bytes of the two
 * constants, so the same input always gives the same cipher text. EncryptionCheck logs a round
 * trip.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class Encryption
{
	private const string sKey = "YOUR_32_BYTE_ENCRYPTION_KEY_HERE";
	private const string sIV = "YOUR_32_BYTE_IV_PLACEHOLDER_HERE";

	public static string EncryptRJ256(string prm_text_to_encrypt)
	{

		string sToEncrypt = prm_text_to_encrypt;
		
		RijndaelManaged rj = new RijndaelManaged();
		rj.Padding = PaddingMode.PKCS7;
		rj.Mode = CipherMode.CBC;
		rj.KeySize = 256;
		rj.BlockSize = 256;


        byte[] result;
		
		byte[] key = new byte[0];
		byte[] IV = new byte[0];
		
		// Both byte arrays must be 32 bytes long to match the 256-bit key and block sizes, or
		// creating the transform fails.
		key = Encoding.UTF8.GetBytes (sKey);
		IV = Encoding.UTF8.GetBytes (sIV);

		
		
		ICryptoTransform encryptor = rj.CreateEncryptor(key, IV);
		

		MemoryStream msEncrypt = new MemoryStream();
		CryptoStream csEncrypt = new CryptoStream(msEncrypt,encryptor,CryptoStreamMode.Write);

		byte[] toEncrypt;
		toEncrypt = Encoding.UTF8.GetBytes (sToEncrypt);
		
		csEncrypt.Write(toEncrypt,0,toEncrypt.Length);
		csEncrypt.FlushFinalBlock();

		result = msEncrypt.ToArray();

		string base64Cipher = Convert.ToBase64String(result);
		return base64Cipher;
	}
	
	
	public static string DecryptRJ256(string prm_text_to_decrypt)
	{
		
		string sToEncrypt = prm_text_to_decrypt;

		// Base64 contains no spaces, so each space is turned back into '+' before decoding.
		if (sToEncrypt.IndexOf(" ") > 0) {
			Debug.Log("empty");
			Debug.Log("sEncryptedString_after:" + sToEncrypt);
			sToEncrypt = sToEncrypt.Replace(" ", "+");
			Debug.Log("sEncryptedString_before:" + sToEncrypt);
		}
		
		RijndaelManaged rj = new RijndaelManaged();
		rj.Padding = PaddingMode.PKCS7;
		rj.Mode = CipherMode.CBC;
		rj.KeySize = 256;
		rj.BlockSize = 256;
		
		byte[] key = new byte[0];
		byte[] IV = new byte[0];
		
		key = Encoding.UTF8.GetBytes (sKey);
		IV =Encoding.UTF8.GetBytes (sIV);

	
		ICryptoTransform decryptor = rj.CreateDecryptor (key, IV);
		
		byte[] sEncrypted = Convert.FromBase64String(sToEncrypt);
		// Under PKCS7 the plaintext is never longer than the ciphertext, so a buffer of the
		// ciphertext's length is big enough. Only the first length bytes that were read are
		// decoded.
		byte[] fromEncrypt = new byte[sEncrypted.Length];
		
		MemoryStream msDecrypt = new MemoryStream (sEncrypted);
		CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read);
		int length = csDecrypt.Read (fromEncrypt, 0, fromEncrypt.Length);
		return Encoding.UTF8.GetString(fromEncrypt, 0, length);
	}
	
	/// <summary>
	/// Round-trips a string and logs each stage; the last log should match the first.
	/// </summary>
	public static void EncryptionCheck(string check_text){
		Debug.Log ("before_text:" + check_text);
		string sEncryptedString = Encryption.EncryptRJ256 (check_text);
		Debug.Log ("encrypt:" + sEncryptedString);
		string sDecryptedString = Encryption.DecryptRJ256(sEncryptedString);
		Debug.Log ("decrypt:" + sDecryptedString);
	}


}
