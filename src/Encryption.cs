/*
 * Encrypt writes UTF-8 text through a CryptoStream into a MemoryStream and returns the bytes as
 * Base64. Decrypt undoes each step in reverse using the same static Key and IV.
 */
using System;
using System.IO;
using System.Security.Cryptography;

public class Encryption
{
    /// <summary>
    /// At 32 bytes this gives a 256-bit AES key; any length other than 16, 24 or 32 bytes would
    /// make the Key setter throw.
    /// </summary>
    private static readonly byte[] Key = new byte[]
    {
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
    };

    /// <summary>
    /// Sixteen bytes, the AES block size that the IV setter requires.
    /// </summary>
    private static readonly byte[] IV = new byte[]
    {
        0x44, 0x60, 0xF2, 0x28, 0x36, 0x57, 0x2F, 0x81,
        0x07, 0x4E, 0x17, 0x9A, 0x8B, 0xFA, 0x3B, 0x8F
    };

    public static string Encrypt(string plainText)
    {
        byte[] encryptedBytes;

        using (Aes aesAlg = Aes.Create())
        {
            aesAlg.Key = Key;
            aesAlg.IV = IV;

            ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                {
                    swEncrypt.Write(plainText);
                }

                // Read only after the writer and CryptoStream are disposed, since disposal flushes
                // the final padded block.
                encryptedBytes = msEncrypt.ToArray();
            }
        }

        // With the default PKCS7 padding, 5 bytes of text become 16 bytes, giving 24 Base64
        // characters. Null or empty text still yields one 16-byte block.
        return Convert.ToBase64String(encryptedBytes);
    }

    public static string Decrypt(string cipherText)
    {
        // Throws FormatException if cipherText is not valid Base64.
        byte[] cipherBytes = Convert.FromBase64String(cipherText);

        string decryptedText;

        using (Aes aesAlg = Aes.Create())
        {
            aesAlg.Key = Key;
            aesAlg.IV = IV;

            ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

            using (MemoryStream msDecrypt = new MemoryStream(cipherBytes))
            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
            {
                decryptedText = srDecrypt.ReadToEnd();
            }
        }

        return decryptedText;
    }
}
