/*
 * Models a user-engaged message as an @event name plus UserEngagedData. The payload holds user,
 * history and meeting ids, an endpoint type and name, and machineIp, all as strings.
 */
namespace DorriVo.Entities.Socket {
  public class UserEngagedInCall {
    public string @event { get; set; }
    public UserEngagedData data { get; set; }
  }

  public class UserEngagedData {
    public string userId { get; set; }
    public string historyId { get; set; }

    public string meetingId { get; set; }

    public string participantEndPointType { get; set; }

    public string participantEndPointName { get; set; }

    public string machineIp { get; set; }

  }

}
