/*
 * Encodes text as Base64 over its UTF-8 bytes. DecryptDES logs an error and returns its input
 * unchanged, so ConfigManager parses the raw file text even when DesMode is on.
 */
using System;
using System.Text;
using R_Tools;

public static class Base64
{
    public static string EncodeBase64(string source)
    {
        // Example: "ab" becomes "YWI=", and a null source throws.
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(source));
    }
}

/// <summary>
/// DES加密的配置只在 AppConst.DesMode 打开时才会读到；此处没有密钥，不做解密
/// </summary>
public static class StringEncryption
{
    public static string DecryptDES(string encrypted, string key)
    {
        Debuger.LogError("DecryptDES: 没有DES解密");
        return encrypted;
    }
}
