/*
 * Carries one string Message, supplied to the constructor and settable afterwards.
 */
namespace DorriVo.Entities
{
    public class LogEventArgs
    {
        public LogEventArgs(string message)
        {
            this.Message = message;
        }

        public string Message
        {
            get;
            set;
        }
    }
}
