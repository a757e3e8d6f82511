/*
 * Selects which of the separate IQueues queues an operation targets.
 */
namespace RestServer.Model.Enums
{
    public enum QueueType
    {
        Api,
        SerialPort,
        Cloud,
        Rest
    }
}
