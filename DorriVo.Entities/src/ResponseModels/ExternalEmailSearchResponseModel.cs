/*
 * Reply shapes for external contacts and email search. ExternalContactsResponse pages contacts
 * together with received and sent invitations. ExternalEmailSearchResponseModel reports one search
 * result with success, message and error text. The System.Net import supplies HttpStatusCode.
 */
using System.Net;

namespace DorriVo.Entities.ResponseModels
{
    public class RecievedInvitation
    {
        public string _id { get; set; }
        public string lname { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string profilePic { get; set; }



    }

    public class SentInvitation
    {
        public string status { get; set; }
        public string inviteeEmail { get; set; }
        public System.DateTime cOn { get; set; }
        
    }
    public class ExternalContactsResponse
    {
        public bool moreAvailable { get; set; }
        public System.Collections.Generic.List<UserNodeModel> contacts { get; set; }
        public System.Collections.Generic.List<UserNodeModel> recievedInvitations { get; set; }
        public System.Collections.Generic.List<SentInvitation> sentInvitations { get; set; }
    }


    public class ExternalEmailSearchResponseModel
    {
        public string _id { get; set; }
        public string name { get; set; }
        public string lname { get; set; }
        public bool invited { get; set; }
        public bool success { get; set; }
        public string message { get; set; }
        public string errors { get; set; }
        /// <summary>
        /// If never set, this stays 0, a value that no HttpStatusCode member names.
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }

    }

}
