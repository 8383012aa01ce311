/*
 * Holds one message string, set by the constructor and changeable later.
 */
namespace TelroNor.Other
{
    public class ShowMessage
    {
        public ShowMessage(string msg)
        {
            this.Message = msg;
        }

        public string Message{get;set;}
    }
}
