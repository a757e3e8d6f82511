/*
 * Contract for a process that is run by calling Start.
 */
namespace RestServer.Models.Abstraction
{
    internal interface IRunProcess
    {
        void Start();
    }
}
