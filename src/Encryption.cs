/*
 * Reversibly scrambles strings. Encrypt XORs the characters against a repeating key and
 * Base64-encodes the UTF-8 bytes, and Decrypt undoes those steps in reverse order.
 */
using System.Text;

public class Encryption {
	private static string Xor(string s) {
		string key = "XOR_KEY_PLACEHOLDER";
		string enc = string.Empty;
		for (int j = 0; j < s.Length; )
		{
			// The inner loop walks the key and the outer loop restarts it, so character j is XORed
			// with key[j % key.Length].
			for (int k = 0; k < key.Length && j < s.Length; k++, j++)
			{
				enc += (char)(s[j] ^ key[k]);
			}
		}
		return enc;
	}

	public static string Decrypt(string s) {
		// Convert back
		byte[] bytes = System.Convert.FromBase64String(s);
		// Retrieve the decrypted string
		string decryptedS = Encoding.UTF8.GetString(bytes);
		return Xor(decryptedS);
	}

	public static string Encrypt(string s) {
		string xord = Xor (s);
		byte[] bytes = Encoding.UTF8.GetBytes(xord);
		return System.Convert.ToBase64String(bytes);
	}
}
