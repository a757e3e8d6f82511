/*
 * Contract for separate queues of data models, one per QueueType, which callers enqueue to, wait
 * on, dequeue from and count.
 */
using RestServer.Model.Enums;
using RestServer.Models.Entities.Server;

namespace RestServer.Model.Abstraction
{
    public interface IQueues
    {
        void Enqueue(IXVEVO360DataModel model, QueueType type);

        IXVEVO360DataModel Dequeue(QueueType type);

        void Wait(QueueType queueType);

        int? GetCount(QueueType queueType);
    }
}
