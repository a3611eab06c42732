/*
 * Pairs an @event name with a UserId payload that wraps one userId string.
 */
namespace DorriVo.Entities.Socket {
  public class ParticipantAdd {
    public string @event { get; set; }
    public UserId data { get; set; }
  }
  public class UserId {
    public string userId { get; set; }
  }
}
