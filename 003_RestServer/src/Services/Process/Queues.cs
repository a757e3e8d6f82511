/*
 * Process-wide set of four in-memory queues, one per output type, shared by producers that Enqueue
 * and output workers that Wait then Dequeue. Each queue has an auto-reset event, so an enqueue
 * wakes one waiting consumer, while CloseListeners' shutdown event wakes every waiter. When a
 * queue grows past 200 entries, Enqueue drains the excess on the caller's thread through
 * DataProcess, which writes those messages to the database targets whichever queue they came from.
 */
using RestServer.Model.Abstraction;
using RestServer.Model.Enums;
using RestServer.Models.Entities.Server;
using RestServer.Services.Config;
using System.Collections.Generic;
using System.Threading;

namespace RestServer.Services.Process
{
    public class Queues : IQueues
    {
        //Queue Process
        private static Queues Instance;
        private static readonly object padlock = new object();
        private readonly ConfigModel _config;
        private readonly DataProcess _process;
        private readonly object _overflowLock = new object();

        //Queue Dictionary
        private readonly Dictionary<QueueType, SubDictionaryModel> _queueDictionary;

        public Queues()
        {
            // May trigger RunConfig's first load, which can write Config.json.
            _config = RunConfig.GetConfig();
            _process = new DataProcess(_config);
            // All four types are registered here, so GetQueue returns null only for a QueueType
            // value outside these.
            _queueDictionary = new Dictionary<QueueType, SubDictionaryModel>
            {
                {
                    QueueType.Api,
                    new SubDictionaryModel()
                },
                {
                    QueueType.SerialPort,
                    new SubDictionaryModel()
                },
                {
                    QueueType.Cloud,
                    new SubDictionaryModel()
                },
                {
                    QueueType.Rest,
                    new SubDictionaryModel()
                }
            };
        }

        public static Queues GetInstance()
        {
            lock (padlock)
            {
                return Instance ?? (Instance = new Queues());
            }
        }

        /// <summary>
        /// Enqueue with the proccess for every event after X data is send
        /// </summary>
        /// <param name="model"></param>
        /// <param name="type"></param>
        public void Enqueue(IXVEVO360DataModel model, QueueType type)
        {
            // Example: with 200 queued, one more enqueue makes 201; the loop dequeues the oldest
            // entry, sends it to DataProcess, and leaves 200.
            const int qMaxSize = 200;      

            // A null model is not queued, but the overflow check below still runs.
            if (model != null)
            {
                var queue = GetQueue(type);
                queue?.IXVEVO360DataModels?.Enqueue(model);
                queue?.AutoResetEvent?.Set();
            }

            // GetCount is null for an unregistered type and null > 200 is false, so no drain
            // happens. The count is rechecked each pass because consumers may dequeue meanwhile.
            lock (_overflowLock)
            {
                while (GetCount(type) > qMaxSize)
                {
                    var deq = Dequeue(type);
                    if (deq != null)
                        _process.ProcessData(deq);
                }
            }
        }


        /// <summary>
        /// Dequeue
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public IXVEVO360DataModel Dequeue(QueueType type)
        {
            var queue = GetQueue(type);
            IXVEVO360DataModel dataModel = null;
            // Non-blocking: returns null when the queue is empty, as when a consumer was woken by
            // the shutdown event rather than a message.
            queue?.IXVEVO360DataModels?.TryDequeue(out dataModel);
            return dataModel;
        }

        /// <summary>
        /// Wait///
        /// </summary>
        /// <param name="type"></param>
        public void Wait(QueueType type)
        {
            var queue = GetQueue(type);
            // Returns when shutdown is signaled or the queue's event is set. The auto-reset event
            // is consumed by the wake, and several Sets before a wait give only one wake, so a
            // woken consumer has to drain the queue itself.
            var waitHandles = new WaitHandle[] { CloseListeners.ResetEventToken, queue?.AutoResetEvent };
            WaitHandle.WaitAny(waitHandles);
        }

        /// <summary>
        /// Receive message count
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public int? GetCount(QueueType type)
        {
            var queue = GetQueue(type);
            // Null only when the type has no registered queue.
            return queue?.IXVEVO360DataModels.Count;
        }

        private SubDictionaryModel GetQueue(QueueType queueType)
        {
            SubDictionaryModel model = null;
            if (_queueDictionary.ContainsKey(queueType))
                model = _queueDictionary[queueType];
            return model;
        }      
    }
}
