/*
 * Pairs an @event name with a UserGroupModel as its payload.
 */
namespace DorriVo.Entities.Socket {
  public class GroupRefresh {
    public string @event { get; set; }
    public UserGroupModel data { get; set; }
  }
}
