/*
 * Declares a socket connection that is wired up, sends JSON objects, closes, and sets or queries
 * presence states. Connected reports the link state, and ConnectionEstablished is typed by a
 * ReconnectEvents delegate.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace NORVITRO.Services.Interfaces
{
    public interface ISocketService
    {

        #region Methods

        Task Wireup(bool defaulted = true);
        Task Send(JObject json);
        void Close();
        Task SetPresenceState(string userStatus ,bool callFromInside=false);


        Task GetPresenceState(System.Collections.Generic.List<string> userIds);
        #endregion

        #region Properties

        bool Connected { get; }

        #endregion

        #region Events

        event ReconnectEvents.OnConnectionEstablished ConnectionEstablished;


        #endregion
    }
}
