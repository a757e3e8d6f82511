using System.Collections.Concurrent;
using System.Threading;
using RestServer.Models.Entities.Server;

namespace RestServer.Models.Abstraction
{
    /// <summary>
    /// One output type's queue and the event that wakes its worker.
    /// </summary>
    public interface ISubDictionaryModel
    {
        ConcurrentQueue<IXVEVO360DataModel> IXVEVO360DataModels { get; set; }
        AutoResetEvent AutoResetEvent { get; set; }
    }
}
