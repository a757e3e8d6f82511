/*
 * Shared settings for an output: its name, parser class, enabled flag and list of accepted
 * patterns.
 */
using System.Collections.Generic;
using RestServer.Models.Enums;

namespace RestServer.Models.Abstraction
{
    public abstract class OutputsAbstract
    {
        public string Name { get;  set; }
        public string ParserClass { get;  set; }
        public bool Enabled { get;  set; }
        public List<string> AcceptedPatterns { get;  set; }
    }
}
