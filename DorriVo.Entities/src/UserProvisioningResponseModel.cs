namespace DorriVo.Entities
{
    /// <summary>
    /// User provisioning response model
    /// </summary>
    public class UserProvisioningResponseModel
    {
        /// <summary>
        /// JC ID
        /// </summary>
        public string jcId { get; set; }
        /// <summary>
        /// JC Key
        /// </summary>
        public string jcKey { get; set; }
        /// <summary>
        /// BP user id
        /// </summary>
        public string bpUserId { get; set; }
        /// <summary>
        /// Error code
        /// </summary>
        public string errorCode { get; set; }
        /// <summary>
        /// Error type
        /// </summary>
        public string errorType { get; set; }
        /// <summary>
        /// Error message
        /// </summary>
        public string errorMeest { get; set; }
    }
}
