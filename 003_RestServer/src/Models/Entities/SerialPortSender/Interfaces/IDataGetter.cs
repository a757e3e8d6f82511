/*
 * Contract that pulls string lists from JSON, either by paths held in a second object or by
 * answering queries.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace RestServer.Models.Entities.SerialPortSender.Interfaces
{
    internal interface IDataGetter
    {
        List<string> GetDataFromJson(JObject jsonWithDataPath, JObject jsonWithQueryPath);

        List<string> AnswerToQueries(IList<string> queries, JObject jsonWithData);
    }
}
