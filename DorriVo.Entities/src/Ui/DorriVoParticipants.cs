/*
 * Models meeting participants. DorriVoParticipant holds one person's media, role and status
 * fields, and two subclasses add update or join details. DorriVoParticipants wraps a participant
 * list with room-wide mute, share, recording and breakout state. GetParticipantList is JsonIgnore,
 * so Newtonsoft.Json skips it. When participants is null, each read of that property builds a new
 * empty list, so items added to it are not kept.
 */
using DorriVo.Entities.Enums;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DorriVo.Entities.Ui {
  public class DorriVoParticipant : ICloneable {
    /// <summary>
    /// The defaults describe a fresh participant: mic on, camera off, Windows device, connected
    /// status, no reaction, speaker type and the noprofilepic image key.
    /// </summary>
    public bool micStatus { get; set; } = true;
    public bool cameraStatus { get; set; }
    public string participantUri { get; set; }
    public string participantId { get; set; }
    public string participantName { get; set; }
    public string deviceType { get; set; } = "Windows";
    public string status { get; set; } = "connected";
    public bool isHandRaise { get; set; }
    public Reactions reactionType { get; set; } = Reactions.None;
    public string participantType { get; set; } = "speaker";
    public string image { get; set; } = "noprofilepic";
    public bool isHost { get; set; }
    public bool isCoHost { get; set; }
    public string deviceId { get; set; }
    public bool isHardMute { get; set; }
    public bool isHardVideoMute { get; set; }


    public bool isSharingScreen { get; set; }
    public bool isBeingShared { get; set; }
    /// <summary>
    /// MemberwiseClone returns the instance's runtime type, so cloning a DorriVoGetParticipant
    /// yields a DorriVoGetParticipant. Every field shown is a bool, string, enum, number or
    /// DateTime, so the copy shares no mutable object.
    /// </summary>
    public object Clone()
    {
      return MemberwiseClone();
    }
  }


  public class DorriVoUpdateParticipant : DorriVoParticipant {
    public string dorrivoId { get; set; }
    public string roomID { get; set; }
    public string roomPin { get; set; }
    public string historyId { get; set; }
    /// <summary>
    /// audioLevel is unsigned, so it cannot hold a negative level.
    /// </summary>
    public uint audioLevel { get; set; }
  }

  public class DorriVoGetParticipant : DorriVoParticipant {
    public string UserId { get; set; }
    public bool isLegacy { get; set; }
    public string source { get; set; }
    public DateTime Lkt { get; set; }
    public string ipAddress { get; set; }
    public DateTime participantJoinTime { get; set; }
    public string participantsHash { get; set; }
  }

  public class DorriVoParticipants {
    public bool isHardVideoMute { get; set; }
    public bool isHardMute { get; set; }
    public bool isSoftMute { get; set; }
    public bool whiteboardshared { get; set; }
    public bool isRecording { get; set; }
    /// <summary>
    /// isSharing is a string, unlike the bool state flags around it.
    /// </summary>
    public string isSharing { get; set; }
    public bool isRecordingAllowedForRoom { get; set; }
    public List<DorriVoGetParticipant> participants { get; set; }
    public BrRoom brRoom { get; set; }
    public string roomStatus { get; set; }

    public string participantsHash { get; set; }
    public string setParticipantType { get; set; }

    public Livestream livestream { get; set; }
    /// <summary>
    /// 1 while someone in the room shares; any other value means no share.
    /// </summary>
    public int screenSharingState { get; set; }
    public bool isShareParticipant { get; set; }

    /// <summary>
    /// The participant list, empty rather than null when the payload has none.
    /// </summary>
    [JsonIgnore]
    public List<DorriVoGetParticipant> GetParticipantList => participants ?? new List<DorriVoGetParticipant>();
  }

  /// <summary>
  /// Marks whether the room is the main room and whether it is currently active.
  /// </summary>
  public class BrRoom
  {
    public bool isMainRoom { get; set; }

    public bool isCurrentlyActive { get; set; }
  }

  /// <summary>
  /// Groups a list of participant ids with one participantType string and the room's dorrivoId,
  /// roomID and roomPin.
  /// </summary>
  public class ParticipantType {
    public string dorrivoId { get; set; }
    public string roomID { get; set; }
    public string roomPin { get; set; }
    public List<string> participantIds { get; set; }
    public string participantType { get; set; }
  }

  /// <summary>
  /// Holds three separate livestream flags, all false until set.
  /// </summary>
  public class Livestream {
    public bool fblivestream { get; set; }
    public bool ytlivestream { get; set; }
    public bool customlivestream { get; set; }
  }
}
