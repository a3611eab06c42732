/*
 * Sign-up request bodies: SignupModel carries an email with first and last name and a code, and
 * OttSignUpModel carries a phone number, username, last name, code and an otp.
 */
namespace DorriVo.Entities
{
    public class SignupModel
    {
        public string emailId { get; set; }
        public string name { get; set; }
        public string lname { get; set; }
        public string code { get; set; }
    }

    public class OttSignUpModel
    {
        public string phoneNo { get; set; }
        public string username { get; set; }
        public string lname { get; set; }
        public string code { get; set; }
        public string otp { get; set; }
    }
}
