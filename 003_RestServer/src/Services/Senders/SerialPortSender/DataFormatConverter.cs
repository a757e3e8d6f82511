using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using RestServer.Models.Entities.SerialPortSender.Interfaces;

namespace RestServer.Services.Senders.SerialPortSender
{
    /// <summary>
    /// Shapes JSONPath answers into receipt lines.
    /// </summary>
    public class DataFormatConverter : IDataFormatConverter
    {
        /// <summary>
        /// For a query ending in a union of names, e.g. $..ItemDetails[*]['ItemName','UnitPrice'],
        /// gives one line per matched object, each value after its name, lines joined by '\n'.
        /// </summary>
        public string ConvertBigQuery(string item, string str)
        {
            var values = JArray.Parse(str);
            if (values.Count == 0)
            {
                return str;
            }
            var names = Regex.Match(item, @"\[([^\[\]]*)\]$").Groups[1].Value
                .Split(',').Select(n => n.Trim().Trim('\'', '"')).ToList();
            var lines = new List<string>();
            for (int i = 0; i < values.Count; i += names.Count)
            {
                lines.Add(string.Join(" ", names.Select((name, j) => i + j < values.Count ? $"{name}: {values[i + j]}" : name + ":")));
            }
            return string.Join("\n", lines);
        }

        /// <summary>
        /// A line "Label: a,b,c" that holds several values becomes one line per value.
        /// </summary>
        public List<string> ConvertDataToReceipt(List<string> data)
        {
            var receipt = new List<string>();
            foreach (var line in data)
            {
                int labelEnd = line.IndexOf(": ");
                if (labelEnd < 0 || !line.Substring(labelEnd).Contains(","))
                {
                    receipt.Add(line);
                    continue;
                }
                string label = line.Substring(0, labelEnd + 2);
                receipt.AddRange(line.Substring(labelEnd + 2).Split(',').Select(value => label + value));
            }
            return receipt;
        }
    }
}
