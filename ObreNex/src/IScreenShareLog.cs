/*
 * Logging contract for the share process; MediaInfo also receives the caller's member name through
 * CallerMemberName.
 */
using DorriVo.Common;
using System.Runtime.CompilerServices;

namespace ObreNex
{
    public interface IScreenShareLog
    {
        void MediaInfo(IEntityIdentification entityIdentification, string msg, [CallerMemberName] string memberName = "");
        void MediaError(IEntityIdentification entityIdentification, string msg);
    }
}
