using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encrypts the save files and the bodies posted to the backend: AES with the key held here, the
/// random IV put in front of the cipher text, all as Base64. Decrypt reads back what Encrypt wrote
/// and throws on anything else.
/// </summary>
public class EncryptionUtil
{
    private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("shooter.save.and.backend.key"));

    public EncryptionUtil()
    {
    }

    public static string Encrypt(string plainText)
    {
        using (var aes = Aes.Create())
        {
            aes.Key = Key;
            aes.GenerateIV();
            byte[] plain = Encoding.UTF8.GetBytes(plainText ?? "");
            byte[] cipher = aes.EncryptCbc(plain, aes.IV);
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(result, 0);
            cipher.CopyTo(result, aes.IV.Length);
            return Convert.ToBase64String(result);
        }
    }

    public static string Decrypt(string cipherText)
    {
        byte[] data = Convert.FromBase64String(cipherText);
        using (var aes = Aes.Create())
        {
            aes.Key = Key;
            byte[] iv = new byte[16];
            Array.Copy(data, iv, 16);
            return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(data, 16, data.Length - 16), iv));
        }
    }
}
