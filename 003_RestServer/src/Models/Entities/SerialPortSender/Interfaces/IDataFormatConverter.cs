/*
 * Contract that turns lists of data strings into receipt lines and converts single items.
 */
using System.Collections.Generic;

namespace RestServer.Models.Entities.SerialPortSender.Interfaces
{
    internal interface IDataFormatConverter
    {
        List<string> ConvertDataToReceipt(List<string> data);

        string ConvertBigQuery(string item, string str);
    }
}
