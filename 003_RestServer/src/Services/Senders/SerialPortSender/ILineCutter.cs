/*
 * Contract that splits a message into lines of a given wrap length.
 */
using System.Collections.Generic;

namespace RestServer.Services.Senders.SerialPortSender
{
    public interface ILineCutter
    {
        IList<string> WrapMessage(string message, int wrapLength);
    }
}
