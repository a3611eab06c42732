/*
 * Pairs an @event name with SocketAckData, which holds originalEvent and an int timestamp.
 */
namespace DorriVo.Entities.Socket {
  public class SocketAck {
    public string @event { get; set; }
    public SocketAckData data { get; set; }
  }

  public class SocketAckData {
    public string originalEvent { get; set; }
    public int timestamp { get; set; }
  }
}
