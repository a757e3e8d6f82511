/*
 * Holds one output message's text, starting empty rather than null.
 */
namespace RestServer.Services.Senders.Models
{
    public class OutputActionsModel
    {
        public string Message = string.Empty;
    }
}
