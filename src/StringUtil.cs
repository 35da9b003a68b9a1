/*
 * Adds string extension methods that DES-encrypt text to Base64 and decrypt it again, using one
 * fixed key and IV.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class StringUtil
{
    // Placeholder: substituir pela chave e IV reais
    private static byte[] key = {0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x77, 0x88};
    private static byte[] iv = {0x10, 0x20, 0x30, 0x40, 0x50, 0x60, 0x70, 0x80};
 
 
    public static string Crypt(this string text)
    {
        var des = DES.Create();
        var encryptor = des.CreateEncryptor(key, iv);
        // Encoding.Unicode gives two bytes per UTF-16 character, so Decrypt must decode with the
        // same encoding.
        var buffer = Encoding.Unicode.GetBytes(text);
        return System.Convert.ToBase64String(encryptor.TransformFinalBlock(buffer, 0, buffer.Length));
    }
 
    public static string Decrypt(this string text)
    {
        var des = DES.Create();
        var decryptor = des.CreateDecryptor(key, iv);
        // Throws if the input is not valid Base64 or if DES padding fails on decryption.
        var buffer = System.Convert.FromBase64String(text);
        var result = decryptor.TransformFinalBlock(buffer, 0, buffer.Length);
        return Encoding.Unicode.GetString(result);
    }
}
