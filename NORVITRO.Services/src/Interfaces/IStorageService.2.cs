using System.IO;
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    /// <summary>
    /// Save/Retrieve/Delete your datas in File System
    /// </summary>
    public interface IStorageService
    {
        Task<bool> SaveToLocalFolderAsync<T>(T data, string fileName);
        /// <summary>
        /// Returns void, so callers cannot await completion or observe failures through a task.
        /// </summary>
        void DeleteFileAsync(string fileName);
        string Encrypt(string encryptString);
        string Decrypt(string cipherText);
    }
}
