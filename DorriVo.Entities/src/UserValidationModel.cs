/*
 * Validation request carrying a phone number, an email and a code.
 */
namespace DorriVo.Entities
{
    public class UserValidationModel
    {
        public string phoneNo { get; set; }
        public string email { get; set; }
        public string code { get; set; }
    }
}
