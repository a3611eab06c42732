/*
 * Stores objects as encrypted files under the local application data folder, and encrypts or
 * decrypts single strings. Both use AES keyed from one per-user secret, _hashKey. Files go object
 * to JSON, then UTF-8 bytes, then AES in ECB mode with the raw key bytes. Strings go UTF-16 bytes,
 * then AES with a key and IV derived by PBKDF2 from _hashKey and _salt, then Base64. The two
 * formats don't mix: ReadFileAsync reads only what SaveToLocalFolderAsync wrote, and Decrypt reads
 * only what the string Encrypt produced.
 */
using DorriVo.Common;
using DorriVo.Constant;
using NORVITRO.Services.Interfaces;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace NORVITRO.Services
{
    public class StorageService : IStorageService
    {
        #region Private Properties .

        /// <summary>
        /// Declared before _hashKey, so it is already set when GetHashKey logs during static
        /// initialisation.
        /// </summary>
        private static readonly IEntityIdentification _entityIdentification = new EntityIdentification
        {
            EntityName = "StorageService"
        };

        private static readonly string _localFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Read once per process. Every encrypt and decrypt below depends on it, so a different
        /// value makes earlier files and strings unreadable.
        /// </summary>
        private static string _hashKey = GetHashKey();
        /// <summary>
        /// Static, so all instances share one writer at a time; only SaveToLocalFolderAsync waits
        /// on it.
        /// </summary>
        private static SemaphoreSlim _fileLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Both string methods use this same salt, so Encrypt and Decrypt derive identical key and
        /// IV.
        /// </summary>
        private static readonly byte[] _salt = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

        #endregion Private Properties .

        #region Public Methods .

        /// <summary>
        /// Serialises, encrypts and overwrites fileName in _localFolder. Returns false for null
        /// data, without touching the lock, and also when any step throws, after logging the error.
        /// </summary>
        public async Task<bool> SaveToLocalFolderAsync<T>(T data, string fileName)
        {
            if (data == null)
            {
                return await Task.FromResult<bool>(false);
            }

            try
            {
                // Waits for any other save to finish, so two writes never interleave on disk.
                await _fileLock.WaitAsync();
                byte[] byteData = ObjectToByteArray(data);
                var encryptedData = Encrypt(byteData);
                // WriteAllBytes replaces any existing file of the same name.
                File.WriteAllBytes(Path.Combine(_localFolder, fileName), encryptedData);

                return true;
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_StorageService, nameof(this.SaveToLocalFolderAsync), exc);
            }
            finally
            {
                _fileLock.Release();
            }

            return false;
        }

        /// <summary>
        /// Reverses SaveToLocalFolderAsync and runs synchronously. A missing file gives default(T).
        /// So does a file that fails to decrypt, for example after _hashKey changed, or one whose
        /// JSON doesn't parse; those two cases are also logged.
        /// </summary>
        public static T ReadFileAsync<T>(string fileName)
        {
            try
            {
                var filePath = Path.Combine(_localFolder, fileName);
                if (File.Exists(filePath))
                {
                    var encryptedData = File.ReadAllBytes(filePath);
                    var fileContent = Decrypt(encryptedData);
                    return ByteArrayToObject<T>(fileContent);
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.Error(_entityIdentification, GAConstants.GA_StorageService, nameof(ReadFileAsync), exc);
            }

            return default(T);
        }

        /// <summary>
        /// Does nothing if the file is missing. Doesn't wait on _fileLock, and IO errors propagate
        /// to the caller.
        /// </summary>
        public void DeleteFileAsync(string fileName)
        {
            var filepath = Path.Combine(_localFolder, fileName);
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
        }

        /// <summary>
        /// Returns Base64 text. A null input throws from GetBytes, and this method doesn't catch
        /// it.
        /// </summary>
        public string Encrypt(string encryptString)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(encryptString);
            using (Aes aes = Aes.Create())
            {
                // PBKDF2 with a fixed salt is deterministic, so the same _hashKey gives the same
                // 32-byte key here and in Decrypt, with the next 16 bytes as IV.
                Rfc2898DeriveBytes passwordBytes = new Rfc2898DeriveBytes(_hashKey, _salt);
                aes.Key = passwordBytes.GetBytes(32);
                aes.IV = passwordBytes.GetBytes(16);

                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytes, 0, bytes.Length);
                        // Writes the padded last block; without it the final bytes would be
                        // missing from ms.
                        cs.FlushFinalBlock();
                        cs.Close();
                    }

                    encryptString = Convert.ToBase64String(ms.ToArray());
                }
            }

            return encryptString;
        }

        /// <summary>
        /// On bad Base64 or a failed decrypt, returns the input with spaces already turned into
        /// '+'. On null input, Replace throws and null is returned. Either way the caller gets a
        /// string back, not an exception.
        /// </summary>
        public string Decrypt(string cipherText)
        {
            try
            {
                // Base64 never contains spaces but can contain '+', so spaces are mapped back
                // before decoding.
                cipherText = cipherText.Replace(" ", "+");
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                using (Aes aes = Aes.Create())
                {
                    Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(_hashKey, _salt);
                    aes.Key = key.GetBytes(32);
                    aes.IV = key.GetBytes(16);
                    using (var ms = new MemoryStream())
                    {
                        using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                        {
                            cs.Write(cipherBytes, 0, cipherBytes.Length);
                            cs.FlushFinalBlock();
                            cs.Close();
                        }
                        // UTF-16, to match the encoding used by Encrypt.
                        cipherText = Encoding.Unicode.GetString(ms.ToArray());
                    }
                }
            }
            catch (Exception)
            {
                return cipherText;
            }

            return cipherText;
        }

        #endregion Public Methods .

        #region Private Methods

        /// <summary>
        /// Uses Newtonsoft JSON with default settings, encoded as UTF-8; ByteArrayToObject reverses
        /// it.
        /// </summary>
        private byte[] ObjectToByteArray<T>(T obj)
        {

            var json = JsonConvert.SerializeObject(obj);
            return Encoding.UTF8.GetBytes(json);

        }

        private static T ByteArrayToObject<T>(byte[] arrBytes)
        {

            var json = Encoding.UTF8.GetString(arrBytes);
            T obj = JsonConvert.DeserializeObject<T>(json);
            return obj;

        }

        /// <summary>
        /// Uses ECB with PKCS7 padding and the raw UTF-8 bytes of _hashKey as the key. Those bytes
        /// must number 16, 24 or 32, or setting Key throws, which SaveToLocalFolderAsync catches
        /// and logs.
        /// </summary>
        private byte[] Encrypt(byte[] inputArray)
        {
            AesManaged tdes = new AesManaged
            {
                Key = Encoding.UTF8.GetBytes(_hashKey),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            var encrypted = tdes.CreateEncryptor().TransformFinalBlock(inputArray, 0, inputArray.Length);
            // Clear releases the AesManaged instance once the bytes are produced.
            tdes.Clear();
            return encrypted; ;
        }

        /// <summary>
        /// Mirrors the byte Encrypt. A wrong key or corrupt data usually fails the padding check in
        /// TransformFinalBlock and throws.
        /// </summary>
        private static byte[] Decrypt(byte[] inputArray)
        {
            AesManaged tdes = new AesManaged
            {
                Key = Encoding.UTF8.GetBytes(_hashKey),
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };
            var decrypted = tdes.CreateDecryptor().TransformFinalBlock(inputArray, 0, inputArray.Length);
            tdes.Clear();
            return decrypted;
        }
        #endregion private Methods

        /// <summary>
        /// Opens HKCU\SOFTWARE\Classes\ plus Constants.UriScheme for writing. If that key exists,
        /// it returns the stored HashKey value, first creating and saving
        /// ServiceUtility.RandomString(24) when none is stored. If the key is missing or the
        /// registry call throws, a fresh random string is returned and never saved, so each such
        /// run uses a different key.
        /// </summary>
        private static string GetHashKey()
        {
            try
            {
                using (RegistryKey baseKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes\" + Constants.UriScheme, true))
                {
                    if (baseKey != null)
                    {
                        Logger.Instance.Info(_entityIdentification, "DorriVo Registry Key Exists.", false, "GetHashKey");
                        var value = baseKey.GetValue("HashKey");
                        if (value == null)
                        {
                            value = ServiceUtility.RandomString(24);

                            baseKey.SetValue("HashKey", value);
                            return value.ToString();
                        }
                        return value.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance?.LogError(_entityIdentification, e.ToString(), "GetHashKey");
            }
            return ServiceUtility.RandomString(24);
        }
    }
}
