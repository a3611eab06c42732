/*
 * Holds an error type defaulting to -1 and an error message set separately.
 */
namespace DorriVo.Entities.Messages
{
    public class ShareFailed
    {
        public int ErrorType { get; set; }
        public string ErrorMessage { get; set; }
        public ShareFailed(int errorType = -1)
        {
            ErrorType = errorType;

        }
    }
}
