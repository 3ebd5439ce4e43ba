/*
 * Holds an error from a game service call: a PFCode, a Parse error code readable only inside the
 * class, and a message text.
 */
using Parse;
namespace Belvovia{
public class GameServiceErrorMessage
    {
        public PFCode code;
        ParseException.ErrorCode errorCode;
        public string message;
        /// <summary>
        /// Leaves every field at its default value.
        /// </summary>
        public GameServiceErrorMessage()
        {
        
        }
        public GameServiceErrorMessage(PFCode code, ParseException.ErrorCode errorCode,
            string message)
        {
            this.code = code;
            this.errorCode = errorCode;
            this.message = message;
        }    
    }
}
