/*
 * Holds a nested parameterless delegate type, OnConnectionEstablished.
 */
namespace NORVITRO.Services.Interfaces
{
    public class ReconnectEvents
    {
        public delegate void OnConnectionEstablished();
    }
}
