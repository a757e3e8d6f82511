/*
 * Turns a JSON payload into receipt lines by running JSONPath queries taken from a query document.
 * GetDataFromJson reads the name of the payload's first top-level property and looks up the query
 * list stored under that name. It passes that list to AnswerToQueries. Each query's matches are
 * serialized, labelled or reformatted, and stripped of quotes and brackets. The results then pass
 * through DataFormatConverter and are split on newlines. Errors are logged, and the caller gets
 * whatever list exists at that point, possibly empty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestServer.Models.Entities.SerialPortSender.Interfaces;
using RestServer.Services.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;


namespace RestServer.Services.Senders.SerialPortSender
{
    public class JsonDataGetter : IDataGetter
    {
        private readonly DataFormatConverter formatConverter = new DataFormatConverter();

        public JsonDataGetter() { }

        public List<string> GetDataFromJson(JObject jsonWithData, JObject jsonWithQuery)
        {
            var dataFromJson = new List<string>();
            try
            {
                IEnumerable<string> queriesLevels = jsonWithQuery.Properties().Select(x => x.Name);
                // Only the first property name is used: for {"Check":{...}} the level is "Check".
                // An empty object gives null, which matches no query level.
                string level = jsonWithData.Properties().Select(x => x.Name).FirstOrDefault();
                if (queriesLevels.Contains(level))
                {
                    Logger.Info("Founded configuration file to received Json.");
                    // The query document must hold an array under that name, and each element is
                    // cast to a JSONPath string.
                    var queries = jsonWithQuery[level].Select(t => (string)t).ToList();
                    dataFromJson = AnswerToQueries(queries, jsonWithData);
                    Logger.Info("Created queries list.");
                }
                else
                {
                    Logger.Warn("Not found the Json file in configuration.");
                    Console.WriteLine("There is no query in query file for this Json...");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
            return dataFromJson;
        }

        public List<string> AnswerToQueries(IList<string> queries, JObject jsonWithData)
        {
            var answers = new List<string>();
            try
            {
                foreach (var query in queries)
                {
                    var result = JsonConvert.SerializeObject(jsonWithData.SelectTokens(query));

                    // A query containing a comma is handed whole to ConvertBigQuery. Otherwise the
                    // text after the last dot becomes a label: "$.Check.Total" matching 12.5
                    // serializes to [12.5], becomes "Total: [12.5]", and ends as "Total: 12.5".
                    if (query.Contains(","))
                    {
                        result = formatConverter.ConvertBigQuery(query, result);
                    }
                    else
                    {
                        int lastIndexOfQuery = query.LastIndexOf('.');
                        string nameOfQueryCommand = query.Substring(lastIndexOfQuery + 1) + ": ";
                        result = result.Insert(0, nameOfQueryCommand);
                    }

                    result = result.Replace("\"", "");
                    // Order matters: an empty match list "[]" becomes NoItems before the remaining
                    // brackets are stripped, so "Total: []" ends as "Total: NoItems".
                    result = result.Replace("[]", "NoItems");
                    result = Regex.Replace(result, @"[\[\]]", "");
                    answers.Add(result);
                }

                Logger.Info("Created list with answers.");
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }

            // Runs even after an exception, on whatever answers were collected before it.
            answers = formatConverter.ConvertDataToReceipt(answers);
            answers = CutWhenNewLine(answers);

            return answers;
        }

        /// <summary>
        /// Splits every answer on '\n' so each receipt line becomes its own entry. A trailing
        /// newline adds an empty string.
        /// </summary>
        private static List<string> CutWhenNewLine(List<string> lines)
        {
            var batchedCheckLineItems = new List<string>();

            foreach (var line in lines)
            {
                foreach (var each in line.Split('\n'))
                {
                    batchedCheckLineItems.Add(each);
                }
            }

            return batchedCheckLineItems;
        }
    }
}
