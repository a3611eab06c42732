/*
 * Property bags for chat traffic: outgoing message bodies with text and attachments, system
 * notices that list recordings and added or removed users, chat-thread creation requests, and a
 * feedback record. None of the types holds logic. Message attachments and system-notice recordings
 * are separate types with different URL fields, and fileSize is a string in one and an int in the
 * other.
 */
using System.Collections.Generic;

namespace DorriVo.Entities.RequestModels
{
    /// <summary>
    /// Message body sent to the chat of the meeting identified by dorrivoId.
    /// </summary>
    public class ChatMessagePostModel
    {
        public string dorrivoId { get; set; }
        public MessageComponent messageComponent { get; set; }
    }

    public class MessageComponent
    {
        public string text { get; set; }
        public List<Attachments> attachments { get; set; }
    }

    /// <summary>
    /// The recordingUrl, usersRemoved and usersAdded lists each start null, so readers must check
    /// for null before iterating.
    /// </summary>
    public class SystemComponent
    {
      public string message {get;set;} 
      public string action { get; set; }
      public List<ChatRecordingUrl> recordingUrl { get; set; }
      public List<UsersDetails> usersRemoved { get; set; }
      public List<UsersDetails> usersAdded { get; set; }
}

    public class UsersDetails{
      public string name { get; set; }
      public string lname { get; set; }
      public string userId { get; set; }
}

    public class Attachments
    {
        public string imageTrancodedURL { get; set; }
        public string downloadURL { get; set; }
        public string streamingURL { get; set; }
        public string documentURL { get; set; }
        public string fileName { get; set; }
        public string meetingImageTranscodeUrl { get; set; }
        public string fileID { get; set; }
        public string fileSize { get; set; }
    }

    public class ChatRecordingUrl
    {
        public string _id { get; set; }
        public string streamingURL { get; set; }
        public string downloadURL { get; set; }
        public string fileName { get; set; }
        /// <summary>
        /// fileSize and duration are ints here, unlike Attachments.fileSize, so an unset value
        /// reads as 0 rather than null.
        /// </summary>
        public int fileSize { get; set; }
        public int duration { get; set; }
    }

    public class CreateChatThreadRequestModel
    {
        public List<string> members { get; set; }
        public List<string> admins { get; set; }
        public string name { get; set; }
        public string context { get; set; }
    }

    public class Feedback
    {
        /// <summary>
        /// The explicit parameterless constructor leaves every property at its default: star is 0,
        /// and every string and the reason dictionary are null.
        /// </summary>
        public Feedback() { }
        public int star { get; set; }
        public string tenant { get; set; }
        public string userName { get; set; }
        public string emailId { get; set; }
        public string userId { get; set; }
        public string phoneNo { get; set; }
        public string timestamp { get; set; }
        /// <summary>
        /// Each key in a Dictionary is unique, so assigning a reason under an existing key replaces
        /// the earlier text.
        /// </summary>
        public Dictionary<string, string> reason { get; set; }
        public string description { get; set; }
        public string client { get; set; }
    }
}
