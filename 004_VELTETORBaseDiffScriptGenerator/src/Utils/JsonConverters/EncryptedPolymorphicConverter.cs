/*
 * Serializes any TInterface value as one JSON string "IV:Type:Cipher", where each segment is
 * Base64: a fresh AES IV, the concrete type's name with its assembly, and the AES-encrypted JSON
 * of the value itself. Read reverses this: it splits the string, decrypts it with the same static
 * Key, resolves the type, checks that the type fits TInterface, and deserializes to that concrete
 * type.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace VELTETOR.BaseDiff.ScriptGenerator.Utils {

    internal class GenericJsonConverter<TInterface> : JsonConverter<TInterface> {

        /// <summary>
        /// Write and Decrypt share this key. Aes rejects a key whose byte length is not a valid AES
        /// size, so the UTF-8 length of this string matters.
        /// </summary>
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_BYTE_SECRET_KEY!");

        public override TInterface Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) {
            if (reader.TokenType == JsonTokenType.Null) {
                return default;
            }

            string full = reader.GetString() ?? "";

            // An empty string reads as default, the same as a JSON null.
            if (string.IsNullOrEmpty(full)) {
                return default!;
            }

            // Base64 never contains a colon, so a well-formed value splits into exactly three
            // parts.
            string[] parts = full.Split(':');
            if (parts.Length != 3) {
                throw new FormatException("Invalid encrypted value format (expected IV:Type:Cipher).");
            }

            byte[] iv = Convert.FromBase64String(parts[0]);
            string encodedType = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1]));
            byte[] cipher = Convert.FromBase64String(parts[2]);
            // Decryption runs before the type lookup. A wrong key or damaged ciphertext typically
            // fails here with a CryptographicException from the padding check.
            string jsonString = Decrypt(cipher, iv);

            // The "FullName, AssemblyName" form written by Write lets Type.GetType find types
            // outside the calling assembly. This overload returns null rather than throwing.
            Type? Actual = Type.GetType(encodedType);
            if (Actual is null) {
                throw new InvalidOperationException(
                    $"Type '{encodedType}' not found.");
            }

            // This check stops a descriptor from naming a type unrelated to TInterface.
            if (!typeof(TInterface).IsAssignableFrom(Actual)) {
                throw new InvalidOperationException(
                    $"Type '{encodedType}' is not assignable to '{typeof(TInterface).FullName}'.");
            }

            return (TInterface)JsonSerializer.Deserialize(jsonString, Actual, options)!;
        }

        public override void Write(Utf8JsonWriter writer, TInterface value, JsonSerializerOptions options) {
            if (value is null) {
                writer.WriteNullValue();
                return;
            }

            string typeDescriptor = $"{value.GetType().FullName}, {value.GetType().Assembly.GetName().Name}";
            string json = JsonSerializer.Serialize(value, value.GetType(), options);

            using Aes a = Aes.Create();
            a.Key = Key;
            // A new IV for each write means equal values produce different strings.
            a.GenerateIV();

            using ICryptoTransform transform = a.CreateEncryptor();
            byte[] plainBytes = Encoding.UTF8.GetBytes(json);
            byte[] cipherBytes = transform.TransformFinalBlock(plainBytes, 0, plainBytes.Length);

            // The segment order must match the parts indexes that Read uses.
            string combined =
                $"{Convert.ToBase64String(a.IV)}:" +
                $"{Convert.ToBase64String(Encoding.UTF8.GetBytes(typeDescriptor))}:" +
                $"{Convert.ToBase64String(cipherBytes)}";

            writer.WriteStringValue(combined);
        }

        /// <summary>
        /// The IV comes from the stored value; only the key is fixed.
        /// </summary>
        private static string Decrypt(byte[] cipher, byte[] iv) {
            using Aes a = Aes.Create();
            a.Key = Key;
            a.IV = iv;

            using ICryptoTransform transform = a.CreateDecryptor();
            byte[] plain = transform.TransformFinalBlock(cipher, 0, cipher.Length);
            return Encoding.UTF8.GetString(plain);
        }
    }

}
