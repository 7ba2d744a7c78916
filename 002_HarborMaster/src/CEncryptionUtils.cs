/*
 * Encrypts and decrypts strings with TripleDES, using a key and IV derived by Rfc2898DeriveBytes
 * from a fixed passphrase and a fresh 8-character salt. The encrypted form is the saltValue
 * marker, then the salt, then the Base64 ciphertext, and DecryptString slices these parts back
 * out. Both methods wrap any failure in a new Exception.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

// For reference see: http://stackoverflow.com/questions/10168240/encrypting-decrypting-a-string-in-c-sharp

public static class CEncryptionUtils
{
    static string passPhrase = "PASSPHRASE_PLACEHOLDER";
    /// <summary>
    /// Used only as a prefix that marks strings made by EncryptString, not as the key salt.
    /// </summary>
    static string saltValue = "#:Cruciatus:#";

    public static string EncryptString(string _Input)
    {
        try
        {
            string enc = saltValue;
            // A new salt on each call makes equal inputs encrypt differently. The salt is stored
            // in clear text so decryption can derive the same key, and DecryptString reads back
            // exactly 8 characters.
            string salt = CUtils.GetRandomAlphaNumericString(8);
            Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(passPhrase, Encoding.UTF8.GetBytes(salt));
            TripleDESCryptoServiceProvider cryptoProvider = new TripleDESCryptoServiceProvider();
            cryptoProvider.KeySize = 128;
            // The key's 16 bytes and then the IV's 8 bytes come from the same derivation stream,
            // so both methods must request them in this order.
            cryptoProvider.Key = password.GetBytes(16);
            cryptoProvider.IV = password.GetBytes(8);

            byte[] encryptedData = Transform(cryptoProvider.CreateEncryptor(), Encoding.UTF8.GetBytes(_Input));
            
            return enc + salt + DralaviaConvert.ToBase64(encryptedData);
        }
        catch (Exception ex)
        {
            throw new Exception("Could not encrypt input. Exception: " + ex.ToString());
        }
    }

    public static string DecryptString(string _Input)
    {
        // This check runs outside the try, so a null input throws directly and is not wrapped.
        if (!_Input.StartsWith(saltValue))
            throw new Exception("Could not decrypt: " + _Input + ": Not encrypted with this function.");

        try
        {
            string salt = _Input.Substring(saltValue.Length, 8);
            string encryptedText = _Input.Substring(saltValue.Length + 8);
            byte[] encryptedData = DralaviaConvert.FromBase64(encryptedText);
            Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(passPhrase, Encoding.UTF8.GetBytes(salt));
            TripleDESCryptoServiceProvider cryptoProvider = new TripleDESCryptoServiceProvider();
            cryptoProvider.KeySize = 128;
            cryptoProvider.Key = password.GetBytes(16);
            cryptoProvider.IV = password.GetBytes(8);      
            byte[] decryptedData = Transform(cryptoProvider.CreateDecryptor(), encryptedData);

            string ret = Encoding.UTF8.GetString(decryptedData);
            return ret;
        }
        catch (Exception ex)
        {
            throw new Exception("Could not decrypt: " + _Input + " Exception: " + ex.ToString());
        }
    }

    private static byte[] Transform(ICryptoTransform _Transform, byte[] _Input)
    {
        using (MemoryStream memStream = new MemoryStream())
        {
            using (CryptoStream cryptoStream = new CryptoStream(memStream, _Transform, CryptoStreamMode.Write))
            {
                cryptoStream.Write(_Input, 0, _Input.Length);
                // FlushFinalBlock writes the padded last block before the buffer is read; without
                // it the output would be short.
                cryptoStream.FlushFinalBlock();
                return memStream.ToArray();
            }
        }
    }
}
