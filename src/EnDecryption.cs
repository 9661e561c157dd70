/*
 * Encrypts a string with AES under a key that is the SHA-256 hash of a fixed text. Each call puts
 * a fresh random IV in front of the ciphertext and returns the whole as Base64. Decryption splits
 * the IV back off and reverses these steps. The two methods share only the key, so the same text
 * encrypts to different output on every call.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 本地缓存的登录信息与微信授权信息的加密和解密（AES，随机IV放在密文前）
/// </summary>
public class EnDecryption
{
    /// <summary>
    /// SHA-256 gives 32 bytes, so the cipher runs as AES-256.
    /// </summary>
    private static readonly byte[] KEY = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("lesson-login-cache"));

    /// <summary>
    /// 加密
    /// </summary>
    public static string ConductEncryption(string content)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = KEY;
            aes.GenerateIV();
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(aes.IV, 0, aes.IV.Length);
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(content);
                    cs.Write(data, 0, data.Length);
                }
                // ToArray comes after the CryptoStream is disposed, which writes the padded final
                // block. For example, 5 bytes of text become 16 IV bytes plus 16 cipher bytes,
                // which is 32 bytes or 44 Base64 characters.
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }

    /// <summary>
    /// 解密；缓存文件末尾可能带换行
    /// </summary>
    public static string ConductDecrypt(string content)
    {
        byte[] all = Convert.FromBase64String(content.Trim());
        using (Aes aes = Aes.Create())
        {
            aes.Key = KEY;
            // BlockSize is 128 bits, so the first 16 bytes are the IV and the rest is ciphertext.
            byte[] iv = new byte[aes.BlockSize / 8];
            Array.Copy(all, iv, iv.Length);
            aes.IV = iv;
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] data = decryptor.TransformFinalBlock(all, iv.Length, all.Length - iv.Length);
                return Encoding.UTF8.GetString(data);
            }
        }
    }
}
