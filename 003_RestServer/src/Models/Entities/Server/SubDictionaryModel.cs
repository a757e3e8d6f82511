/*
 * Per-output queue slot: a thread-safe message queue and an auto-reset event that Queues sets on
 * each enqueue, so one waiting consumer wakes.
 */
using RestServer.Models.Abstraction;
using System.Collections.Concurrent;
using System.Threading;

namespace RestServer.Models.Entities.Server
{

    public class SubDictionaryModel : ISubDictionaryModel
    {
        public ConcurrentQueue<IXVEVO360DataModel> IXVEVO360DataModels { get; set; } = new ConcurrentQueue<IXVEVO360DataModel>();
        public AutoResetEvent AutoResetEvent { get; set; } = new AutoResetEvent(false);
    }
}
