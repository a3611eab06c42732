/*
 * Saves objects to encrypted local files and turns strings into cipher text and back.
 */
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IStorageService
    {
        Task<bool> SaveToLocalFolderAsync<T>(T data, string fileName);

        string Encrypt(string encryptString);

        string Decrypt(string cipherText);
    }
}
