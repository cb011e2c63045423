/*
 * Carries a failed request's HTTP status code and response body to ClanManager's error callbacks.
 * Both values are fixed at construction.
 */
namespace Clans
{
    public class Error
    {
        private long _code;
        private string _message;

        public Error(long code, string message)
        {
            _code = code;
            _message = message;
        }

        public long code
        {
            get
            {
                return _code;
            }
        }

        public string message
        {
            get
            {
                return _message;
            }
        }
    }
}
