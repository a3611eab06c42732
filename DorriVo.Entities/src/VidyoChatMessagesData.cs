/*
 * Enumerations for connection states, screen names and favourite resource types; both state enums
 * list Undefined first, so it has value 0 and is what an unset field of that type holds.
 */
using GalaSoft.MvvmLight;
using System.Windows;
using Newtonsoft.Json;

namespace DorriVo.Entities
{
    public enum ConnectionState
    {
        Undefined,
        Connected,
        OperationInProgress,
        NotConnected,
        Failed
    }

    public enum ScreenNames
    {
        Meetings,
        Recents,
        Contacts
    }

    public enum FavouritesResourceType
    {
        Room,
        Contact,
        VC,
        Group,
        PhoneContact,
        STAR,
        USER,
        Chat,
        singleCall,
        vcRoom,
        groupCall,
        unKnown
    }

    public enum SocketConnectionState
    {
        Undefined,
        Connected,
        Failed
    }
}
