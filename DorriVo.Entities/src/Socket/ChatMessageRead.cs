/*
 * Declares three message shapes that share an @event name but differ in payload. A read receipt
 * carries a Data object listing its message ids, and the two refresh messages carry a
 * ResponseModels Message or ChatThread.
 */
using System.Collections.Generic;

namespace DorriVo.Entities.Socket {
  public class ChatMessageRead {
    public string @event { get; set; }
    public Data data { get; set; }
  }

  public class Data {
    public string readBy { get; set; }
    public string threadId { get; set; }
    /// <summary>
    /// messageIds starts null, not empty, until it is assigned.
    /// </summary>
    public List<string> messageIds { get; set; }
  }

  public class ChatMessageRefresh {
    public string @event { get; set; }
    public ResponseModels.Message data { get; set; }
  }

  public class ChatThreadRefresh {
    public string @event { get; set; }
    public ResponseModels.ChatThread data { get; set; }
  }

}
