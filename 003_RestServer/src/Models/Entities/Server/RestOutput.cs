/*
 * One REST target: IP, port and whether a receive confirmation is required, plus the shared output
 * fields.
 */
using RestServer.Models.Abstraction;

namespace RestServer.Models.Entities.Server
{
    public class RestOutput : OutputsAbstract
    {     
        public bool ReceiveConfirmationRequired { get; set; }       
        public int Port { get; set; }
        public string IP { get; set; }
    }
}
