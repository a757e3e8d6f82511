/*
 * Root configuration with input and outputs; ProcessId, defaulted here, is sent as @CreatedBy by
 * DataProcess.
 */
namespace RestServer.Models.Entities.Server
{
    public class ConfigModel
    {
        public Input Input { get; set; }
        public Outputs Outputs { get; set; }
        public bool Initialized { get; set; }
        public int ProcessId { get; set; } = 1035712;
    }
}
