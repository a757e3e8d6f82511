/*
 * Pairs a terminal number with a camera number, both kept as strings.
 */
namespace RestServer.Models.Entities.Server
{
    public class CameraAssignment
    {
        public string TerminalNumber { get; set; }
        public string CameraNumber { get; set; }
    }
}
