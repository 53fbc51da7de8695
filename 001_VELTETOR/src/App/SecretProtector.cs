/*
 * Turns a secret string into tagged text for storage and back. On Windows, Protect uses DPAPI
 * bound to the current user with fixed extra entropy and returns "dpapi:" plus Base64. Elsewhere
 * it uses AES with a fixed key and a fresh IV and returns "aes:IV:ciphertext". Unprotect chooses a
 * path by prefix, returns null for blank or unknown input, and lets Base64 and decryption errors
 * reach the caller.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace App;

/// <summary>
/// Protects persisted credentials.
///
/// Format:
/// - Windows: dpapi:BASE64(ProtectedData CurrentUser)
/// - Linux/macOS: aes:BASE64_IV:BASE64_CIPHERTEXT, encrypted with a built-in AES key.
///
/// AES values are accepted on every platform when reading.
/// </summary>
internal static class SecretProtector
{
    private const string DpapiPrefix = "dpapi:";
    private const string AesPrefix = "aes:";
    /// <summary>
    /// Protect and Unprotect must pass the same entropy; changing these bytes makes every stored
    /// dpapi: value fail to unprotect.
    /// </summary>
    private static readonly byte[] DpapiEntropy = Encoding.UTF8.GetBytes("PLACEHOLDER_DPAPI_ENTROPY");
    /// <summary>
    /// Must encode to 16, 24 or 32 bytes or assigning Aes.Key throws; changing it breaks existing
    /// aes: values.
    /// </summary>
    private static readonly byte[] AesKey = Encoding.UTF8.GetBytes("PLACEHOLDER_AES_KEY_32_BYTES_000");

    public static string Protect(string plainText)
    {
        if (OperatingSystem.IsWindows())
        {
            var bytes = Encoding.UTF8.GetBytes(plainText);
            var protectedBytes = ProtectedData.Protect(bytes, DpapiEntropy, DataProtectionScope.CurrentUser);
            return DpapiPrefix + Convert.ToBase64String(protectedBytes);
        }

        return AesPrefix + EncryptLegacyAes(plainText);
    }

    public static string? Unprotect(string? protectedText)
    {
        if (string.IsNullOrWhiteSpace(protectedText))
            return null;

        if (protectedText.StartsWith(DpapiPrefix, StringComparison.Ordinal))
        {
            // A dpapi: value cannot be read off Windows, so it yields null instead of throwing.
            if (!OperatingSystem.IsWindows())
                return null;
            var cipher = Convert.FromBase64String(protectedText[DpapiPrefix.Length..]);
            var bytes = ProtectedData.Unprotect(cipher, DpapiEntropy, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(bytes);
        }

        if (protectedText.StartsWith(AesPrefix, StringComparison.Ordinal))
            return DecryptLegacyAes(protectedText[AesPrefix.Length..]);

        return null;
    }

    private static string EncryptLegacyAes(string plainText)
    {
        using var aes = Aes.Create();
        aes.Key = AesKey;
        // A new random IV on each call makes two protections of the same text differ; the IV
        // travels in the output.
        aes.GenerateIV();

        using var encryptor = aes.CreateEncryptor();
        var plainBytes = Encoding.UTF8.GetBytes(plainText);
        var cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);

        return $"{Convert.ToBase64String(aes.IV)}:{Convert.ToBase64String(cipherBytes)}";
    }

    private static string DecryptLegacyAes(string cipherText)
    {
        // Base64 never contains ':', so a well-formed value splits into exactly two parts.
        var parts = cipherText.Split(':');
        if (parts.Length != 2)
        {
            throw new FormatException("Invalid encrypted data format. Expected 'IV:CIPHERTEXT'.");
        }

        var iv = Convert.FromBase64String(parts[0]);
        var cipherBytes = Convert.FromBase64String(parts[1]);

        using var aes = Aes.Create();
        aes.Key = AesKey;
        aes.IV = iv;

        using var decryptor = aes.CreateDecryptor();
        // With the default CBC mode and PKCS7 padding, a wrong key or altered bytes usually fail
        // here with a CryptographicException.
        var plainBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
        return Encoding.UTF8.GetString(plainBytes);
    }
}
