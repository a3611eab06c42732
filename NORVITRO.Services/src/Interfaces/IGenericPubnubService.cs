/*
 * Starts a connection and reports whether one is currently open.
 */
using System.Threading.Tasks;

namespace NORVITRO.Services.Interfaces
{
    public interface IGenericPubnubService
    {
        Task Connect();

        bool Connected { get; }
    }
}
