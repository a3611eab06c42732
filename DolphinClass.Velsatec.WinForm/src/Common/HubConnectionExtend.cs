using System.Collections;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.SignalR.Client;

namespace DolphinClass.Velsatec.WinForm.Common;

public static class HubConnectionExtend
{
    /// <summary>
    /// Removes the handlers of every method registered with On, so that a closed window no longer
    /// receives the hub's events. The connection itself stays open.
    /// </summary>
    public static void RemoveAll(this HubConnection hubConnection)
    {
        // The connection keeps its handlers by method name and only offers Remove(methodName).
        var handlers = (IDictionary)typeof(HubConnection).GetField("_handlers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hubConnection);
        foreach (string methodName in handlers.Keys.Cast<string>().ToList())
        {
            hubConnection.Remove(methodName);
        }
    }
}
