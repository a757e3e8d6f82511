/*
 * Picks the configured output that matches an output type, reading the run config again on every
 * call, and tests the message data against that output's regular expressions. A missing Outputs
 * section, an output type with no case below, or a null output all lead to a null pattern list,
 * which accepts the message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RestServer.Models.Abstraction;
using RestServer.Models.Entities.Server;
using RestServer.Models.Enums;
using RestServer.Services.Config;

namespace RestServer.Services.Senders
{
    /// <summary>
    /// Tests a message against the AcceptedPatterns (regular expressions) of an output; a null or
    /// empty list accepts everything, otherwise any match accepts.
    /// </summary>
    public class OutputPatternChecker : IPatternChecker
    {
        public bool CheckPattern(IXVEVO360DataModel ixvevo360Model, OutputType outputType)
        {
            var outputs = RunConfig.GetConfig().Outputs;
            OutputsAbstract output = null;
            switch (outputType)
            {
                case OutputType.Database:
                    output = outputs?.DBOutput;
                    break;
                case OutputType.SolvoTro:
                    output = outputs?.CloudOutput;
                    break;
                case OutputType.SerialPort:
                    output = outputs?.SerialPortOutputList;
                    break;
                case OutputType.Rest:
                    output = outputs?.RestOutputList;
                    break;
            }
            return Matches(ixvevo360Model.Data, output?.AcceptedPatterns);
        }

        public bool CheckRestPattern(IXVEVO360DataModel ixvevo360Model, RestOutput output)
        {
            // Takes the output as passed in instead of looking it up in the run config; a null
            // output accepts every message.
            return Matches(ixvevo360Model.Data, output?.AcceptedPatterns);
        }

        private static bool Matches(string data, List<string> patterns)
        {
            // Regex.IsMatch finds a pattern anywhere in the data, so a pattern such as Add_Item
            // accepts any message containing that text unless it is anchored with ^ and $. Null
            // data is tested as an empty string, and an invalid pattern makes IsMatch throw
            // ArgumentException.
            return patterns == null || patterns.Count == 0 || patterns.Any(p => Regex.IsMatch(data ?? "", p));
        }
    }
}
