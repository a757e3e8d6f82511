/*
 * One configured action: a name matched against the action enum's names, a line type id, and the
 * flags for filling fields.
 */
namespace RestServer.Senders.ZalnoTo.Models.RequestsConfiguration
{
    public class SOLLETIXAction
    {
        public string SOLLETIXActionName { get; set; }

        public string SOLLETIXActionLineTypeId { get; set; }

        public SOLLETIXActionProperties SOLLETIXActionProperties { get; set; }
    }
}
