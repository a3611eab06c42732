/*
 * Provisioning record for one user: bpUserId, email, mobile number, first and last name, and an
 * enterprise-user flag.
 */
namespace DorriVo.Entities
{
    public class UserProvisioningModel
    {
        public string bpUserId { get; set; }
        public string emailId { get; set; }
        public string mobileNumber { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public bool isEnterpriseUser { get; set; }
    }
}
