/*
 * Turns the enabled flags of the four output groups in a ConfigModel into the list of queue types
 * RunProcess starts threads for; a missing group counts as not enabled.
 */
using RestServer.Model.Enums;
using RestServer.Models.Entities.Server;
using System.Collections.Generic;

namespace RestServer.Services.Config
{
    public class OutputConfigurator
    {
        public List<QueueType> GetOutputs(ConfigModel config)
        {
            var outputList = new List<QueueType>();
            if (config?.Outputs?.CloudOutput?.Enabled.Equals(true) == true)
                outputList.Add(QueueType.Cloud);

            if (config?.Outputs?.SerialPortOutputList?.Enabled.Equals(true) == true)
                outputList.Add(QueueType.SerialPort);

            // The database output group maps to QueueType.Api, the queue RunProcess hands to
            // ApiProcess with a DataProcess.
            if (config?.Outputs?.DBOutput?.Enabled.Equals(true) == true)
                outputList.Add(QueueType.Api);

            if (config?.Outputs?.RestOutputList?.Enabled.Equals(true) == true)
                outputList.Add(QueueType.Rest);

            // Nullable & is three-valued: any false operand gives false, so the trace fires when
            // all four are disabled, or when none is disabled and some are missing, as with a null
            // config.
            if ((config?.Outputs?.DBOutput?.Enabled.Equals(false) & config?.Outputs?.CloudOutput?.Enabled.Equals(false)
                & config?.Outputs?.SerialPortOutputList?.Enabled.Equals(false)
                & config?.Outputs?.RestOutputList?.Enabled.Equals(false)) ?? true)
                Logging.Logger.Trace("Message has been received but no outputs are defined");

            return outputList;
        }
    }
}
