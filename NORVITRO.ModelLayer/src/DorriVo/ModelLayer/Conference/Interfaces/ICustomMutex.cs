/*
 * Acquiring and releasing are keyed by a string name, so a caller releases with the same name it
 * waited on.
 */
namespace DorriVo.ModelLayer.Conference.Interfaces
{
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;


    /// <summary>
    /// CustomMutex
    /// </summary>
    public interface ICustomMutex
    {
        void WaitOne(string name);

        void ReleaseMutex(string name);
    }
}
